// Stand-in for the Small Basic runtime (SmallBasicLibrary.dll), which no registry serves. It is written
// from the calls of src/_SmallBasicProgram.cs alone, holds only the members that program calls and shows
// the graphics window with Windows Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
	public delegate void SmallBasicCallback();

	/// <summary>
	/// A value of the program: a text, read as a number where one is needed, or an array of values.
	/// An unset variable is an empty array.
	/// </summary>
	public struct Primitive
	{
		readonly string text;
		readonly Dictionary<string, Primitive> items;

		Primitive(string text, Dictionary<string, Primitive> items)
		{
			this.text = text;
			this.items = items;
		}

		internal decimal Number
		{
			get
			{
				decimal number;
				decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
				return number;
			}
		}

		public override string ToString()
		{
			return text ?? "";
		}

		public static implicit operator Primitive(string text)
		{
			return new Primitive(text, null);
		}

		public static implicit operator Primitive(int number)
		{
			return FromNumber(number);
		}

		static Primitive FromNumber(decimal number)
		{
			return number.ToString(CultureInfo.InvariantCulture);
		}

		static Primitive FromBoolean(bool value)
		{
			return value ? "True" : "False";
		}

		public static Primitive operator +(Primitive a, Primitive b)
		{
			return FromNumber(a.Number + b.Number);
		}

		public static Primitive operator -(Primitive a, Primitive b)
		{
			return FromNumber(a.Number - b.Number);
		}

		public static Primitive operator *(Primitive a, Primitive b)
		{
			return FromNumber(a.Number * b.Number);
		}

		public static Primitive operator <(Primitive a, Primitive b)
		{
			return FromBoolean(a.Number < b.Number);
		}

		public static Primitive operator >(Primitive a, Primitive b)
		{
			return FromBoolean(a.Number > b.Number);
		}

		public static Primitive operator <=(Primitive a, Primitive b)
		{
			return FromBoolean(a.Number <= b.Number);
		}

		public static Primitive operator >=(Primitive a, Primitive b)
		{
			return FromBoolean(a.Number >= b.Number);
		}

		public static Primitive operator ==(Primitive a, Primitive b)
		{
			return FromBoolean(a.ToString() == b.ToString());
		}

		public static Primitive operator !=(Primitive a, Primitive b)
		{
			return FromBoolean(a.ToString() != b.ToString());
		}

		public static Primitive op_Or(Primitive a, Primitive b)
		{
			return FromBoolean(ConvertToBoolean(a) || ConvertToBoolean(b));
		}

		public static Primitive op_And(Primitive a, Primitive b)
		{
			return FromBoolean(ConvertToBoolean(a) && ConvertToBoolean(b));
		}

		public static bool ConvertToBoolean(Primitive value)
		{
			return string.Equals(value.text, "True", StringComparison.OrdinalIgnoreCase);
		}

		public static Primitive GetArrayValue(Primitive array, Primitive index)
		{
			Primitive value;
			if (array.items != null && array.items.TryGetValue(index.ToString(), out value))
			{
				return value;
			}
			return default(Primitive);
		}

		public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
		{
			var items = array.items == null ? new Dictionary<string, Primitive>() : new Dictionary<string, Primitive>(array.items);
			items[index.ToString()] = value;
			return new Primitive(null, items);
		}
	}

	namespace Internal
	{
		public static class SmallBasicApplication
		{
			public static void BeginProgram()
			{
				// The window is made when the program first uses it; nothing else needs setting up.
			}

			public static void EndProgram()
			{
				// Closing the window ends the process, so there is nothing left to close.
			}
		}
	}

	/// <summary>
	/// The program's window, a Form on a UI thread of its own; the program's thread reaches it with Invoke.
	/// </summary>
	public static class GraphicsWindow
	{
		static Form form;
		static Point mouse;

		public static event SmallBasicCallback MouseMove;
		public static event SmallBasicCallback MouseUp;

		internal static Form Form
		{
			get
			{
				if (form == null)
				{
					var shown = new ManualResetEvent(false);
					var thread = new Thread(() =>
					{
						var window = new Form();
						window.Shown += (sender, e) => shown.Set();
						Listen(window);
						form = window;
						Application.Run(window);
						Environment.Exit(0);
					});
					thread.IsBackground = true;
					thread.SetApartmentState(ApartmentState.STA);
					thread.Start();
					shown.WaitOne();
				}
				return form;
			}
		}

		internal static void Invoke(Action action)
		{
			if (Form.InvokeRequired)
			{
				Form.Invoke(action);
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Mouse events over the window or any shape on it reach the program, in window coordinates.
		/// </summary>
		internal static void Listen(Control control)
		{
			control.MouseMove += (sender, e) =>
			{
				mouse = form.PointToClient(control.PointToScreen(e.Location));
				MouseMove?.Invoke();
			};
			control.MouseUp += (sender, e) =>
			{
				mouse = form.PointToClient(control.PointToScreen(e.Location));
				MouseUp?.Invoke();
			};
		}

		public static Primitive Title
		{
			set
			{
				Invoke(() => Form.Text = value.ToString());
			}
		}

		public static Primitive Width
		{
			set
			{
				Invoke(() => Form.ClientSize = new Size((int)value.Number, Form.ClientSize.Height));
			}
		}

		public static Primitive Height
		{
			set
			{
				Invoke(() => Form.ClientSize = new Size(Form.ClientSize.Width, (int)value.Number));
			}
		}

		public static Primitive BackgroundColor
		{
			set
			{
				Invoke(() => Form.BackColor = Color.FromName(value.ToString()));
			}
		}

		public static Primitive MouseX
		{
			get
			{
				return mouse.X;
			}
		}

		public static Primitive MouseY
		{
			get
			{
				return mouse.Y;
			}
		}
	}

	public static class Shapes
	{
		static int count;

		/// <summary>
		/// Downloads the image and adds it at its own size over the shapes before it; a download that
		/// fails gives an empty image.
		/// </summary>
		public static Primitive AddImage(Primitive imageName)
		{
			Image image = null;
			try
			{
				using (var client = new WebClient())
				{
					image = new Bitmap(Image.FromStream(new MemoryStream(client.DownloadData(Network.Resolve(imageName)))));
				}
			}
			catch (WebException)
			{
			}
			catch (ArgumentException)
			{
			}
			string name = "Image" + ++count;
			GraphicsWindow.Invoke(() =>
			{
				var box = new PictureBox { Name = name, Image = image, Size = image == null ? Size.Empty : image.Size };
				GraphicsWindow.Listen(box);
				GraphicsWindow.Form.Controls.Add(box);
				box.BringToFront();
			});
			return name;
		}

		public static void Move(Primitive shapeName, Primitive x, Primitive y)
		{
			GraphicsWindow.Invoke(() => GraphicsWindow.Form.Controls[shapeName.ToString()].Location = new Point((int)x.Number, (int)y.Number));
		}
	}

	public static class Controls
	{
		static int count;

		public static event SmallBasicCallback ButtonClicked;

		public static Primitive LastClickedButton { get; private set; }

		public static Primitive AddButton(Primitive caption, Primitive left, Primitive top)
		{
			string name = "Button" + ++count;
			GraphicsWindow.Invoke(() =>
			{
				var button = new Button { Name = name, Text = caption.ToString(), Location = new Point((int)left.Number, (int)top.Number), AutoSize = true };
				button.Click += (sender, e) =>
				{
					LastClickedButton = name;
					ButtonClicked?.Invoke();
				};
				GraphicsWindow.Form.Controls.Add(button);
				button.BringToFront();
			});
			return name;
		}
	}

	public static class Network
	{
		public static Primitive GetWebPageContents(Primitive url)
		{
			try
			{
				using (var client = new WebClient { Encoding = Encoding.UTF8 })
				{
					return client.DownloadString(Resolve(url));
				}
			}
			catch (WebException)
			{
				return "";
			}
		}

		/// <summary>
		/// Where SMALLBASIC_WEB_ORIGIN is set (say http://127.0.0.1:8000), a URL's path and query are
		/// fetched from that origin instead of the URL's own.
		/// </summary>
		internal static string Resolve(Primitive url)
		{
			string origin = Environment.GetEnvironmentVariable("SMALLBASIC_WEB_ORIGIN");
			return string.IsNullOrEmpty(origin) ? url.ToString() : origin.TrimEnd('/') + new Uri(url.ToString()).PathAndQuery;
		}
	}

	public static class Sound
	{
		/// <summary>
		/// There is no sound device here, so the click is a console beep.
		/// </summary>
		public static void PlayClick()
		{
			Console.Beep();
		}
	}

	public static class Program
	{
		public static void Delay(Primitive milliseconds)
		{
			Thread.Sleep((int)milliseconds.Number);
		}
	}

	public static class TextWindow
	{
		/// <summary>
		/// This stand-in shows no text window, so there is nothing to wait for.
		/// </summary>
		public static void PauseIfVisible()
		{
		}
	}
}
