/// <summary>
/// Builds a 9-by-9 grid of tile images over a board picture in the graphics window, and lets a
/// click slide the tiles of one column upward to uncover the board beneath. Main sets the layout
/// numbers, creates the board, tiles, reset button and banner, places the tiles through init, then
/// polls a flag that the mouse-up handler sets. Each poll that finds the flag calls moverects. It
/// sorts the last pointer position recorded by onmousemove into banner, frame, header or body, and
/// moves that column's tiles. All helpers share static fields: the position helpers read i and j
/// and write x and y, so callers must set i and j first.
/// </summary>
internal sealed class _SmallBasicProgram
{
	static Microsoft.SmallBasic.Library.Primitive title;
	static Microsoft.SmallBasic.Library.Primitive x0;
	static Microsoft.SmallBasic.Library.Primitive y0;
	static Microsoft.SmallBasic.Library.Primitive dx;
	static Microsoft.SmallBasic.Library.Primitive dy;
	static Microsoft.SmallBasic.Library.Primitive board_height;
	static Microsoft.SmallBasic.Library.Primitive board_width;
	static Microsoft.SmallBasic.Library.Primitive frame_top;
	static Microsoft.SmallBasic.Library.Primitive frame_bottom;
	static Microsoft.SmallBasic.Library.Primitive frame_left;
	static Microsoft.SmallBasic.Library.Primitive frame_right;
	static Microsoft.SmallBasic.Library.Primitive rect_height;
	static Microsoft.SmallBasic.Library.Primitive rect_width;
	static Microsoft.SmallBasic.Library.Primitive gap_vertical;
	static Microsoft.SmallBasic.Library.Primitive gap_horizontal;
	static Microsoft.SmallBasic.Library.Primitive header_height;
	static Microsoft.SmallBasic.Library.Primitive header_top;
	static Microsoft.SmallBasic.Library.Primitive header_bottom;
	static Microsoft.SmallBasic.Library.Primitive body_top;
	static Microsoft.SmallBasic.Library.Primitive body_bottom;
	static Microsoft.SmallBasic.Library.Primitive body_left;
	static Microsoft.SmallBasic.Library.Primitive body_right;
	static Microsoft.SmallBasic.Library.Primitive button_init_caption;
	static Microsoft.SmallBasic.Library.Primitive button_init_top;
	static Microsoft.SmallBasic.Library.Primitive button_init_left;
	static Microsoft.SmallBasic.Library.Primitive banner_top;
	static Microsoft.SmallBasic.Library.Primitive banner_bottom;
	static Microsoft.SmallBasic.Library.Primitive banner_left;
	static Microsoft.SmallBasic.Library.Primitive img_board;
	static Microsoft.SmallBasic.Library.Primitive img_white;
	static Microsoft.SmallBasic.Library.Primitive img_brown;
	static Microsoft.SmallBasic.Library.Primitive img_banner;
	static Microsoft.SmallBasic.Library.Primitive mouse_up;
	static Microsoft.SmallBasic.Library.Primitive board;
	static Microsoft.SmallBasic.Library.Primitive i;
	static Microsoft.SmallBasic.Library.Primitive j;
	static Microsoft.SmallBasic.Library.Primitive rect;
	static Microsoft.SmallBasic.Library.Primitive button_init;
	static Microsoft.SmallBasic.Library.Primitive banner;
	static Microsoft.SmallBasic.Library.Primitive x;
	static Microsoft.SmallBasic.Library.Primitive y;
	static Microsoft.SmallBasic.Library.Primitive banner_clicked;
	static Microsoft.SmallBasic.Library.Primitive frame_clicked;
	static Microsoft.SmallBasic.Library.Primitive column;
	static Microsoft.SmallBasic.Library.Primitive header_clicked;
	static Microsoft.SmallBasic.Library.Primitive row;
	static Microsoft.SmallBasic.Library.Primitive mx;
	static Microsoft.SmallBasic.Library.Primitive my;
	internal static void Main()
	{
		Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
		title = "マイかけ算99表 online";
		Microsoft.SmallBasic.Library.GraphicsWindow.Title = title;
		// The board is 600 px square; the extra 50 px of height leaves a strip below it for the
		// banner.
		Microsoft.SmallBasic.Library.GraphicsWindow.Height = 650;
		Microsoft.SmallBasic.Library.GraphicsWindow.Width = 600;
		x0 = 0;
		y0 = 0;
		dx = 15;
		dy = 5;
		board_height = 600;
		board_width = 600;
		frame_top = 45;
		frame_bottom = 40;
		frame_left = 35;
		frame_right = 45;
		rect_height = 50;
		rect_width = 50;
		gap_vertical = 4;
		gap_horizontal = 0;
		header_height = 55;
		// With these values header_top is 45 and header_bottom 100, and the body spans x 35 to 555
		// and y 100 to 560; since gap_horizontal is 0, body_top equals header_bottom.
		header_top = (y0 + frame_top);
		header_bottom = (header_top + header_height);
		body_top = (header_bottom + gap_horizontal);
		body_bottom = ((y0 + board_height) - frame_bottom);
		body_left = (x0 + frame_left);
		body_right = ((x0 + board_width) - frame_right);
		button_init_caption = "やりなおす";
		button_init_top = 10;
		button_init_left = 500;
		// The banner starts at y 600, the board's bottom edge, and ends at 650, the window's
		// height, so it fills the strip below the board.
		banner_top = 600;
		banner_bottom = (banner_top + 50);
		banner_left = 0;
		Microsoft.SmallBasic.Library.GraphicsWindow.BackgroundColor = "Brown";
		img_board = "https://learning-site.example/images/99online.jpg";
		img_white = "https://learning-site.example/images/0.jpg";
		img_brown = "https://learning-site.example/images/1.jpg";
		img_banner = "https://learning-site.example/images/online_banner.jpg";
		createboard();
		createinitbutton();
		createbanner();
		Microsoft.SmallBasic.Library.Controls.ButtonClicked += new Microsoft.SmallBasic.Library.SmallBasicCallback(onbuttonclicked);
		// Places every tile at its base position, so it must run after createboard has filled
		// rect.
		init();
		// Set by onmouseup and cleared by the loop after each move, so one release triggers one
		// move.
		mouse_up = "False";
		Microsoft.SmallBasic.Library.GraphicsWindow.MouseUp += new Microsoft.SmallBasic.Library.SmallBasicCallback(onmouseup);
		Microsoft.SmallBasic.Library.GraphicsWindow.MouseMove += new Microsoft.SmallBasic.Library.SmallBasicCallback(onmousemove);
		// Polls every 100 ms instead of acting inside the mouse event; mx and my hold the last
		// position seen by onmousemove, which the move logic reads.
		while (true)
		{
			if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean("True"))
			{
				break;
			}
			Microsoft.SmallBasic.Library.Program.Delay("100");
			if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mouse_up))
			{
				moverects();
				// Because the flag is cleared only after this pause, a release arriving during
				// moverects or this 50 ms wait is absorbed and not handled again.
				Microsoft.SmallBasic.Library.Program.Delay("50");
				mouse_up = "False";
			}
		}
		Microsoft.SmallBasic.Library.TextWindow.PauseIfVisible();
		Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
	}
	internal static void createboard()
	{
		// The board image is added first at the origin, so the tiles added after it are drawn over
		// it.
		board = Microsoft.SmallBasic.Library.Shapes.AddImage(img_board);
		Microsoft.SmallBasic.Library.Shapes.Move(board, x0, y0);
		for (i = 0; Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= 8); i += 1)
		{
			for (j = 0; Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(j <= 8); j += 1)
			{
				// Rows 0 to 4 of each column get the white tile image and rows 5 to 8 the brown
				// one.
				if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((j < 5)))
				{
					// Reads column i's inner array from rect, stores the new shape name at index
					// j, and writes that array back at index i, so rect[i][j] names the tile in
					// column i, row j.
					rect = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddImage(img_white), Microsoft.SmallBasic.Library.Primitive.GetArrayValue(rect, i), j), rect, i);
				}
				else
				{
					rect = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddImage(img_brown), Microsoft.SmallBasic.Library.Primitive.GetArrayValue(rect, i), j), rect, i);
				}
			}
		}
	}
	internal static void createinitbutton()
	{
		button_init = Microsoft.SmallBasic.Library.Controls.AddButton(button_init_caption, button_init_left, button_init_top);
	}
	internal static void createbanner()
	{
		banner = Microsoft.SmallBasic.Library.Shapes.AddImage(img_banner);
		Microsoft.SmallBasic.Library.Shapes.Move(banner, banner_left, banner_top);
	}
	internal static void init()
	{
		for (i = 0; Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= 8); i += 1)
		{
			for (j = 0; Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(j <= 8); j += 1)
			{
				setbaseposition();
				// setbaseposition reads the loop's current i and j and leaves its result in x and
				// y.
				Microsoft.SmallBasic.Library.Shapes.Move(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(rect, i), j), x, y);
			}
		}
	}
	internal static void moverects()
	{
		// A banner click also lies outside the body (my above 560), so the banner result is tested
		// before the frame result.
		isframeclicked();
		isbannerclicked();
		if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(banner_clicked))
		{
			// Fetches the page and discards its contents; no tiles move.
			Microsoft.SmallBasic.Library.Network.GetWebPageContents("https://learning-site.example/home.html");
		}
		else
		{
			if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(frame_clicked))
			{
				Microsoft.SmallBasic.Library.Sound.PlayClick();
				// A header hit (my below 100) still picks a column but sets row to -1, so every
				// tile in that column returns to base, resetting it.
				isheaderclicked();
				calccolumn();
				// calccolumn leaves i at its own loop position, so i must be set to the found
				// column before the position helpers read it below.
				i = column;
				if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(header_clicked))
				{
					row = -1;
				}
				else
				{
					calcrow();
				}
				for (j = 0; Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(j <= 8); j += 1)
				{
					// Tiles in rows 0 through row go to the raised position and the rest to base;
					// for example, row 1 lifts tiles 0 and 1 by 55 px, to y 45 and 95.
					if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((j <= row)))
					{
						setmovedposition();
					}
					else
					{
						setbaseposition();
					}
					Microsoft.SmallBasic.Library.Shapes.Move(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(rect, i), j), x, y);
				}
			}
		}
	}
	internal static void isframeclicked()
	{
		frame_clicked = "False";
		// True when the pointer lies left of 35, right of 555, above 45 or below 560, that is,
		// outside header and body together.
		if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or(Microsoft.SmallBasic.Library.Primitive.op_Or((mx < body_left), (mx > body_right)), (my < header_top)), (my > body_bottom))))
		{
			frame_clicked = "True";
		}
	}
	internal static void isheaderclicked()
	{
		header_clicked = "False";
		// Reached only when isframeclicked found the pointer inside, so my is between 45 and 560
		// here.
		if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((my < header_bottom)))
		{
			header_clicked = "True";
		}
	}
	internal static void isbannerclicked()
	{
		banner_clicked = "False";
		// Both bounds are strict, so y exactly 600 or 650 does not count.
		if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((banner_top < my), (my < banner_bottom))))
		{
			banner_clicked = "True";
		}
	}
	internal static void calccolumn()
	{
		// Tests each column's left edge from column 1 upward; the first edge right of mx gives the
		// column before it, and a pointer past column 8's edge keeps 8. For mx 100, column 1's
		// edge is 96, not greater, and column 2's is 153, greater, so column is 1. Pointers from
		// 35 up to 96 give column 0.
		column = 8;
		for (i = 1; Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(i <= 8); i += 1)
		{
			setbasexposition();
			if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mx < x)))
			{
				column = (i - 1);
				break;
			}
		}
	}
	internal static void calcrow()
	{
		// Same scan over row tops at 100 plus 50 per row: my 180 passes row 1 at 150 and stops at
		// row 2's 200, giving row 1.
		row = 8;
		for (j = 1; Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(j <= 8); j += 1)
		{
			setbaseyposition();
			if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((my < y)))
			{
				row = (j - 1);
				break;
			}
		}
	}
	internal static void setbaseposition()
	{
		setbasexposition();
		setbaseyposition();
	}
	internal static void setmovedposition()
	{
		setmovedxposition();
		setmovedyposition();
	}
	internal static void setbasexposition()
	{
		// Each column steps 58 px less its own index, plus a 4 px inset; the extra 1 for columns 3
		// to 6 and 2 for columns 7 and 8 nudge the result. For example, i 3 gives 35 + 174 + 4 - 3
		// + 1 = 211 and i 8 gives 497.
		x = (((body_left + (i * (rect_width + (gap_vertical * 2)))) + gap_vertical) - i);
		if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((i > 6)))
		{
			x += 2;
		}
		else
		{
			if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((i > 2)))
			{
				x += 1;
			}
		}
	}
	internal static void setbaseyposition()
	{
		// With gap_horizontal 0 this is 100 + 50j, so row 8's tile spans 500 to 550, inside
		// body_bottom 560.
		y = ((header_bottom + (j * (rect_height + (gap_horizontal * 2)))) + gap_horizontal);
	}
	internal static void setmovedxposition()
	{
		// Raised tiles keep their base x and shift only vertically.
		setbasexposition();
	}
	internal static void setmovedyposition()
	{
		// Starts from header_top instead of header_bottom, so a raised tile sits header_height (55
		// px) above its base.
		y = ((header_top + (j * (rect_height + (gap_horizontal * 2)))) + gap_horizontal);
	}
	internal static void onmousemove()
	{
		// Only records the position; the click logic reads these values later from the polling
		// loop.
		mx = Microsoft.SmallBasic.Library.GraphicsWindow.MouseX;
		my = Microsoft.SmallBasic.Library.GraphicsWindow.MouseY;
	}
	internal static void onmouseup()
	{
		mouse_up = "True";
	}
	internal static void onbuttonclicked()
	{
		// Only the reset button triggers init, which returns all 81 tiles to base.
		if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Controls.LastClickedButton == button_init)))
		{
			init();
		}
	}
}
