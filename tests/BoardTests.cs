/*
 * Runs the program's Main once, on a background thread, with an HttpListener on a free loopback
 * port serving files from a local site folder, and SMALLBASIC_WEB_ORIGIN pointing every download
 * there. Each test constructor reuses that one window and calls init, so each test relies on init
 * restoring the board. A click is simulated by writing mx and my through reflection and calling
 * onmouseup, then waiting for Main's loop to clear mouse_up. Assertions find tiles by the shape
 * names stored in the program's rect array and compare their locations.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;
using Xunit;

/// <summary>
/// Runs _SmallBasicProgram.Main once, on a thread of its own, with the site stand-in served on 127.0.0.1,
/// and reads the board where a user sees it: the tiles' places in the window.
/// </summary>
public class BoardTests
{
	/// <summary>
	/// Left edge in px of each column's tiles, indexed by column; rows start at y 100 and step by
	/// 50.
	/// </summary>
	static readonly int[] BaseX = { 39, 96, 153, 211, 268, 325, 382, 440, 497 };
	/// <summary>
	/// Paths the server received, in order; locked because the server thread appends while tests
	/// read.
	/// </summary>
	static readonly List<string> Requests = new List<string>();
	/// <summary>
	/// Tile locations taken right after start, before any click, at index column * 9 + row.
	/// </summary>
	static readonly Point[] Started = new Point[81];
	/// <summary>
	/// Lazy, so the server and program start on the first construction only.
	/// </summary>
	static readonly Lazy<Form> Running = new Lazy<Form>(Start);
	static Form Window;

	public BoardTests()
	{
		Window = Running.Value;
		_SmallBasicProgram.init();
	}

	static Form Start()
	{
		// Binding port 0 lets the system choose a free port; the probe is stopped so HttpListener
		// can take it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string origin = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add(origin + "/");
		listener.Start();
		string site = Path.Combine(Path.GetDirectoryName(typeof(BoardTests).Assembly.Location), "../../../../stubs/learning-site.example");
		new Thread(() =>
		{
			while (true)
			{
				var context = listener.GetContext();
				string path = context.Request.Url.AbsolutePath;
				lock (Requests)
				{
					Requests.Add(path);
				}
				byte[] body = File.ReadAllBytes(site + path);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		// Set before Main starts, because Resolve reads it on every download.
		Environment.SetEnvironmentVariable("SMALLBASIC_WEB_ORIGIN", origin);
		new Thread(_SmallBasicProgram.Main) { IsBackground = true }.Start();
		// Waits up to 60 s for mouse_up to read "False", which marks the program's setup as done.
		Assert.True(SpinWait.SpinUntil(() => Field("mouse_up").ToString() == "False", 60000), "The program did not start.");
		var window = Application.OpenForms[0];
		for (int n = 0; n < 81; n++)
		{
			// n / 9 is the column and n % 9 the row; n = 12 gives column 1, row 3.
			Started[n] = Tile(window, n / 9, n % 9).Location;
		}
		return window;
	}

	static FieldInfo Info(string name)
	{
		return typeof(_SmallBasicProgram).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
	}

	static Primitive Field(string name)
	{
		return (Primitive)Info(name).GetValue(null);
	}

	static Control Tile(Form window, int column, int row)
	{
		// rect[column][row] holds a shape name, which is the control's Name in the window.
		return window.Controls[Primitive.GetArrayValue(Primitive.GetArrayValue(Field("rect"), column), row).ToString()];
	}

	/// <summary>
	/// The pointer moves to (x, y) and is released; Main's loop then moves the tiles.
	/// </summary>
	static void Click(int x, int y)
	{
		Info("mx").SetValue(null, (Primitive)x);
		Info("my").SetValue(null, (Primitive)y);
		_SmallBasicProgram.onmouseup();
		// Waits up to 10 s until mouse_up is no longer True, that is, until the loop has handled
		// the click.
		Assert.True(SpinWait.SpinUntil(() => !Primitive.ConvertToBoolean(Field("mouse_up")), 10000), "The click was not handled.");
	}

	/// <summary>
	/// Every tile is at its base place but tiles 0..raisedTo of the given column, which sit 55 px higher.
	/// </summary>
	static void AssertBoard(int column, int raisedTo)
	{
		for (int i = 0; i <= 8; i++)
		{
			for (int j = 0; j <= 8; j++)
			{
				// Raised tiles sit at 45 + 50j, 55 px above 100 + 50j; raisedTo -1 or column -1
				// raises none.
				int top = i == column && j <= raisedTo ? 45 : 100;
				Assert.Equal(new Point(BaseX[i], top + 50 * j), Tile(Window, i, j).Location);
			}
		}
	}

	[Fact]
	public void StartShowsBoardTilesButtonAndBanner()
	{
		Assert.Equal("マイかけ算99表 online", Window.Text);
		Assert.Equal(new Size(600, 650), Window.ClientSize);
		Assert.Equal(new Rectangle(0, 0, 600, 600), Window.Controls[Field("board").ToString()].Bounds);
		Assert.Equal(new Rectangle(0, 600, 600, 50), Window.Controls[Field("banner").ToString()].Bounds);
		var button = Window.Controls[Field("button_init").ToString()];
		Assert.Equal("やりなおす", button.Text);
		Assert.Equal(new Point(500, 10), button.Location);
		for (int n = 0; n < 81; n++)
		{
			// Compares Started, not current places, since an earlier test may have moved tiles.
			Assert.Equal(new Point(BaseX[n / 9], 100 + 50 * (n % 9)), Started[n]);
			var image = (Bitmap)((PictureBox)Tile(Window, n / 9, n % 9)).Image;
			Assert.Equal(n % 9 < 5, image.GetPixel(25, 25).ToArgb() == Color.White.ToArgb());
		}
	}

	[Fact]
	public void ClickInBodyUncoversCellAndLaterClickMovesColumnAgain()
	{
		// x 230 is in column 3 (211 to 267) and y 330 is in row 4 (300 to 349), so tiles 0 to 4
		// rise.
		Click(230, 330);
		AssertBoard(3, 4);
		Click(230, 180);
		AssertBoard(3, 1);
	}

	[Fact]
	public void HeaderClickLowersColumn()
	{
		Click(230, 330);
		// y 70 is above row 0 but inside the frame, which starts at y 45.
		Click(230, 70);
		AssertBoard(3, -1);
	}

	[Fact]
	public void ClickOutsideFrameMovesNothing()
	{
		Click(230, 330);
		// x 10 is left of the frame's edge at 35; y 580 is below its edge at 560.
		Click(10, 300);
		Click(300, 580);
		AssertBoard(3, 4);
	}

	[Fact]
	public void BannerClickFetchesHomePage()
	{
		Click(300, 620);
		lock (Requests)
		{
			Assert.Equal("/home.html", Requests[Requests.Count - 1]);
		}
		AssertBoard(-1, -1);
	}

	[Fact]
	public void ResetButtonPutsEveryTileBack()
	{
		Click(230, 330);
		// PerformClick must run on the window's UI thread, hence Invoke.
		Window.Invoke(new Action(((Button)Window.Controls[Field("button_init").ToString()]).PerformClick));
		AssertBoard(-1, -1);
	}

	[Theory]
	[InlineData(35, 0)]
	[InlineData(95, 0)]
	[InlineData(96, 1)]
	[InlineData(496, 7)]
	[InlineData(497, 8)]
	[InlineData(599, 8)]
	public void ColumnFromPointerX(int x, int column)
	{
		Info("mx").SetValue(null, (Primitive)x);
		_SmallBasicProgram.calccolumn();
		Assert.Equal(column.ToString(), Field("column").ToString());
	}

	[Theory]
	[InlineData(100, 0)]
	[InlineData(149, 0)]
	[InlineData(150, 1)]
	[InlineData(499, 7)]
	[InlineData(500, 8)]
	[InlineData(560, 8)]
	public void RowFromPointerY(int y, int row)
	{
		Info("my").SetValue(null, (Primitive)y);
		_SmallBasicProgram.calcrow();
		Assert.Equal(row.ToString(), Field("row").ToString());
	}

	/// <summary>
	/// The frame spans x 35 to 555 and y 45 to 560 inclusive; y 620 is on the banner, y 650 is not.
	/// </summary>
	[Theory]
	[InlineData(35, 45, false, false)]
	[InlineData(555, 560, false, false)]
	[InlineData(34, 300, true, false)]
	[InlineData(556, 300, true, false)]
	[InlineData(300, 44, true, false)]
	[InlineData(300, 561, true, false)]
	[InlineData(300, 620, true, true)]
	[InlineData(300, 650, true, false)]
	public void FrameAndBannerEdges(int x, int y, bool outsideFrame, bool onBanner)
	{
		Info("mx").SetValue(null, (Primitive)x);
		Info("my").SetValue(null, (Primitive)y);
		_SmallBasicProgram.isframeclicked();
		_SmallBasicProgram.isbannerclicked();
		Assert.Equal(outsideFrame, Primitive.ConvertToBoolean(Field("frame_clicked")));
		Assert.Equal(onBanner, Primitive.ConvertToBoolean(Field("banner_clicked")));
	}
}
