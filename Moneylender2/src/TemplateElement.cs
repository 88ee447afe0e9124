/*
 * Abstract base for an item on a template design surface: a record holding name, z-order,
 * position, size and color fields, shown as a small WinForms panel the user can drag and resize.
 * The constructor defines the fields, then builds a 10x10 transparent panel with a 3x3 handle in
 * its bottom-right corner. Mouse handlers on the panel work together: MouseMove arms resizing near
 * the corner, MouseDown stores the press point, and MouseUp moves the panel by the drag distance.
 * Each change is written back to the fields scaled by zoom/100. Subclasses draw through Draw using
 * the surface and offset set by the caller, and CompareWith sorts items by ZOrder then Name.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

public abstract class TemplateElement : MLP2Record
{
	public delegate void ClickedEventHandler();

	public delegate void SelectionChangedEventHandler();

	protected bool selected;

	private ClickedEventHandler clickedEvent;

	private SelectionChangedEventHandler selectionChangedEvent;

	[AccessedThroughProperty("pnl")]
	private Panel _pnl;

	protected Graphics drawSurface;

	private bool resizing;

	private bool mouseIsDown;

	private Point mouseDownPoint;

	private Panel resizeHandle;

	protected ListViewItem listItem;

	protected int zoom;

	protected PointF originOffset;

	/// <summary>
	/// Adds and removes without a lock: it combines with the current delegate and swaps it in only
	/// if the field has not changed meanwhile, retrying otherwise, so concurrent subscriptions are
	/// not lost.
	/// </summary>
	public event ClickedEventHandler Clicked
	{
		add
		{
			ClickedEventHandler handler = clickedEvent;
			ClickedEventHandler previous;
			do
			{
				previous = handler;
				ClickedEventHandler combined = (ClickedEventHandler)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref clickedEvent, combined, previous);
			}
			while ((object)handler != previous);
		}
		remove
		{
			ClickedEventHandler handler = clickedEvent;
			ClickedEventHandler previous;
			do
			{
				previous = handler;
				ClickedEventHandler combined = (ClickedEventHandler)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref clickedEvent, combined, previous);
			}
			while ((object)handler != previous);
		}
	}

	/// <summary>
	/// Same compare-and-retry pattern as Clicked.
	/// </summary>
	public event SelectionChangedEventHandler SelectionChanged
	{
		add
		{
			SelectionChangedEventHandler handler = selectionChangedEvent;
			SelectionChangedEventHandler previous;
			do
			{
				previous = handler;
				SelectionChangedEventHandler combined = (SelectionChangedEventHandler)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref selectionChangedEvent, combined, previous);
			}
			while ((object)handler != previous);
		}
		remove
		{
			SelectionChangedEventHandler handler = selectionChangedEvent;
			SelectionChangedEventHandler previous;
			do
			{
				previous = handler;
				SelectionChangedEventHandler combined = (SelectionChangedEventHandler)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref selectionChangedEvent, combined, previous);
			}
			while ((object)handler != previous);
		}
	}

	private Panel pnl
	{
		get
		{
			return _pnl;
		}
		// Moves the five mouse and click handlers from the old panel to the new one, so a replaced
		// panel stops driving this element. Setting null just detaches.
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler value2 = Pnl_MouseLeave;
			MouseEventHandler value3 = Pnl_MouseDown;
			MouseEventHandler value4 = Pnl_MouseMove;
			MouseEventHandler value5 = Pnl_MouseUp;
			EventHandler value6 = Pnl_Click;
			Panel panel = _pnl;
			if (panel != null)
			{
				panel.MouseLeave -= value2;
				panel.MouseDown -= value3;
				panel.MouseMove -= value4;
				panel.MouseUp -= value5;
				panel.Click -= value6;
			}
			_pnl = value;
			panel = _pnl;
			if (panel != null)
			{
				panel.MouseLeave += value2;
				panel.MouseDown += value3;
				panel.MouseMove += value4;
				panel.MouseUp += value5;
				panel.Click += value6;
			}
		}
	}

	public PointF OriginOffset
	{
		set
		{
			originOffset = value;
		}
	}

	/// <summary>
	/// Adds the element's panel as a child of the given surface and keeps a Graphics created from
	/// it for drawing. The value must not be null.
	/// </summary>
	public Panel TemplateDesignerSurface
	{
		set
		{
			value.Controls.Add(pnl);
			DrawSurface = value.CreateGraphics();
		}
	}

	public Graphics DrawSurface
	{
		set
		{
			drawSurface = value;
		}
	}

	// The template items draw on the surface and at the offset set above.
	protected Graphics PageCanvas => drawSurface;

	protected PointF DocumentOffset => originOffset;

	public bool Selected
	{
		get
		{
			bool selectedValue = selected;
			return selectedValue;
		}
		// Raises SelectionChanged on every assignment, even when the value is unchanged.
		set
		{
			selected = value;
			SelectionChangedEventHandler handler = selectionChangedEvent;
			if (handler != null)
			{
				handler();
			}
		}
	}

	public int Zoom
	{
		get
		{
			int zoomValue = zoom;
			return zoomValue;
		}
		set
		{
			zoom = value;
		}
	}

	/// <summary>
	/// Alpha is always 255 and only R, G and B are stored, so assigning Color.FromArgb(128, 10, 20,
	/// 30) reads back as (255, 10, 20, 30).
	/// </summary>
	public Color Color
	{
		get
		{
			Color result = Color.FromArgb(255, Conversions.ToInteger(this["Red"]), Conversions.ToInteger(this["Green"]), Conversions.ToInteger(this["Blue"]));
			return result;
		}
		set
		{
			this["Red"] = value.R;
			this["Green"] = value.G;
			this["Blue"] = value.B;
		}
	}

	public ListViewItem ListItem
	{
		get
		{
			ListViewItem item = listItem;
			return item;
		}
		set
		{
			listItem = value;
		}
	}

	public TemplateElement()
	{
		// Must run first so the indexer's fields exist before anything sets them.
		InitializeFields();
		pnl = new Panel();
		pnl.Width = 10;
		pnl.Height = 10;
		pnl.BackColor = Color.Transparent;
		pnl.BorderStyle = BorderStyle.None;
		originOffset = new PointF(0f, 0f);
		zoom = 100;
		resizeHandle = new Panel();
		resizeHandle.BackColor = Color.White;
		pnl.ForeColor = Color.Black;
		resizeHandle.Width = 3;
		resizeHandle.Height = 3;
		resizeHandle.BorderStyle = BorderStyle.FixedSingle;
		// The bottom-right anchor keeps the handle in the corner when the panel is resized.
		resizeHandle.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		pnl.Controls.Add(resizeHandle);
		// With a 10-pixel panel the handle starts at 7 and covers pixels 7 to 9 each way.
		resizeHandle.Left = checked(pnl.Width - 3);
		resizeHandle.Top = checked(pnl.Height - 3);
	}

	private void Pnl_Click(object sender, EventArgs e)
	{
		// Selection is set, raising SelectionChanged, before Clicked fires.
		Selected = true;
		ClickedEventHandler handler = clickedEvent;
		if (handler != null)
		{
			handler();
		}
	}

	/// <summary>
	/// Only Name gets a non-null third argument (25). ZOrder starts at 1, while the other fields
	/// are left to AddField's defaults.
	/// </summary>
	public override void InitializeFields()
	{
		AddField("TemplateID", MLP2BaseDataTypes.LongDataType, null);
		AddField("Name", MLP2BaseDataTypes.TextDataType, 25);
		AddField("ZOrder", MLP2BaseDataTypes.IntegerDataType, null);
		AddField("Left", MLP2BaseDataTypes.IntegerDataType, null);
		AddField("Top", MLP2BaseDataTypes.IntegerDataType, null);
		AddField("Width", MLP2BaseDataTypes.IntegerDataType, null);
		AddField("Height", MLP2BaseDataTypes.IntegerDataType, null);
		AddField("Red", MLP2BaseDataTypes.ByteType, null);
		AddField("Green", MLP2BaseDataTypes.ByteType, null);
		AddField("Blue", MLP2BaseDataTypes.ByteType, null);
		this["ZOrder"] = 1;
	}

	public abstract void Draw();

	/// <summary>
	/// Stored in panel coordinates; MouseUp subtracts it to get the drag distance.
	/// </summary>
	private void Pnl_MouseDown(object sender, MouseEventArgs e)
	{
		mouseIsDown = true;
		mouseDownPoint = new Point(e.X, e.Y);
	}

	/// <summary>
	/// Mouse coordinates are relative to the panel, so while resizing the pointer position becomes
	/// the new width and height. The stored size is pixels × zoom / 100: for example, 50 pixels at
	/// zoom 200 is stored as 100.0. Checked arithmetic throws OverflowException rather than
	/// wrapping.
	/// </summary>
	private void Pnl_MouseMove(object sender, MouseEventArgs e)
	{
		if (mouseIsDown)
		{
			if (resizing)
			{
				pnl.BorderStyle = BorderStyle.FixedSingle;
				pnl.Width = e.X;
				pnl.Height = e.Y;
				this["Height"] = checked(pnl.Height * zoom) / 100.0;
				this["Width"] = checked(pnl.Width * zoom) / 100.0;
			}
			else
			{
				pnl.BorderStyle = BorderStyle.None;
			}
		}
		// The 3x3 handle takes the pointer over its own pixels, so the panel sees the corner
		// only in the band beside it.
		else if (checked(pnl.Width - e.X <= 6 & pnl.Height - e.Y <= 6))
		{
			resizing = true;
			Cursor.Current = Cursors.SizeNESW;
		}
		else
		{
			Cursor.Current = Cursors.SizeAll;
		}
	}

	/// <summary>
	/// Example: Left 40, pressed at X 3 and released at X 13 gives Left 50, stored as 50.0 at zoom
	/// 100. Resizing is not cleared here, so after a resize later drags keep resizing until the
	/// pointer leaves the panel.
	/// </summary>
	private void Pnl_MouseUp(object sender, MouseEventArgs e)
	{
		if (!resizing)
		{
			Panel obj = pnl;
			Panel panel = obj;
			obj.Left = checked(panel.Left + (e.X - mouseDownPoint.X));
			Panel obj2 = pnl;
			panel = obj2;
			obj2.Top = checked(panel.Top + (e.Y - mouseDownPoint.Y));
			this["Top"] = checked(pnl.Top * zoom) / 100.0;
			this["Left"] = checked(pnl.Left * zoom) / 100.0;
		}
		mouseIsDown = false;
	}

	private void Pnl_MouseLeave(object sender, EventArgs e)
	{
		// While a button is held the cursor may leave the panel mid-drag, so state is kept.
		// Otherwise leaving resets the cursor and disarms resizing.
		if (!mouseIsDown)
		{
			Cursor.Current = Cursors.Default;
			mouseIsDown = false;
			resizing = false;
		}
	}

	/// <summary>
	/// Compares ZOrder first, then Name with a binary (case-sensitive) comparison, and returns 0
	/// only when both match. The other item's fields are read through late binding, so it must
	/// expose the same string indexer.
	/// </summary>
	internal override int CompareWith(object other)
	{
		if (Operators.ConditionalCompareObjectGreater(this["ZOrder"], NewLateBinding.LateIndexGet(other, new object[1] { "ZOrder" }, null), false))
		{
			return 1;
		}
		if (Operators.ConditionalCompareObjectLess(this["ZOrder"], NewLateBinding.LateIndexGet(other, new object[1] { "ZOrder" }, null), false))
		{
			return -1;
		}
		if (Operators.ConditionalCompareObjectGreater(this["Name"], NewLateBinding.LateIndexGet(other, new object[1] { "Name" }, null), false))
		{
			return 1;
		}
		if (Operators.ConditionalCompareObjectLess(this["Name"], NewLateBinding.LateIndexGet(other, new object[1] { "Name" }, null), false))
		{
			return -1;
		}
		return 0;
	}
}
