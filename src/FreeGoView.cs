namespace FreeGo
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// A FreeGoView is the actual thing which accepts mouse input.
	/// A single FreeGoDoc can have several FreeGoViews attached to it.
	/// </summary>
	public class FreeGoView : System.Windows.Forms.Form
	{
		/// <summary>
		/// The width of the grooved edge, in screen pixels.
		/// </summary>
		public const int edgeSize=10;
		
		/// <summary>
		/// Minimum pixel width allocated to the chat window.
		/// </summary>
		public const int minChatWidth=80;
		
//-----------------
// INTERNAL FIELDS
//-----------------

		private System.ComponentModel.Container components;
		/// <summary>
		/// Shared with every other view of the same game; this view reads its stones and edges and
		/// reports its own closing to it.
		/// </summary>
		private FreeGoDoc myDoc;
		private FreeGoMain mainWin;
		private int mouseX,mouseY;
		public TextBox tbChatInput;
		public TextBox tbLog;
		private bool mouseDrag=false;

//-------------
// CONSTRUCTOR
//-------------

		/// <summary>
		/// Creates a new view for the given FreeGoDoc, as the next
		/// MDI child of the given FreeGoMain window.
		/// </summary>
		public FreeGoView(FreeGoDoc doc,FreeGoMain parent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		
			//
			// Set up the view's unique identity
			//
			myDoc = doc;
			MdiParent = parent;
			mainWin=parent;
			Text="FreeGo"+
				doc.GetID().ToString()+":"+
				doc.GetViewCount().ToString();
			// Starts out of drag mode so the first MouseMove does not invalidate around stale
			// coordinates.
			mouseDrag=false;
		}

	    /// <summary>
	    /// Clean up any resources being used.
	    /// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.tbChatInput = new System.Windows.Forms.TextBox();
			this.tbLog = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// tbChatInput
			// 
			this.tbChatInput.Location = new System.Drawing.Point(307, 298);
			this.tbChatInput.Name = "tbChatInput";
			this.tbChatInput.Size = new System.Drawing.Size(153, 20);
			this.tbChatInput.TabIndex = 7;
			// 
			// tbLog
			// 
			this.tbLog.Location = new System.Drawing.Point(307, 1);
			this.tbLog.Multiline = true;
			this.tbLog.Name = "tbLog";
			this.tbLog.Size = new System.Drawing.Size(153, 291);
			this.tbLog.TabIndex = 6;
			// 
			// FreeGoView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.DarkGreen;
			this.ClientSize = new System.Drawing.Size(472, 330);
			this.Controls.Add(this.tbChatInput);
			this.Controls.Add(this.tbLog);
			this.Name = "FreeGoView";
			this.Text = "FreeGo";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUpHandler);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.PaintHandler);
			this.Closed += new System.EventHandler(this.ClosedHandler);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDownHandler);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ClosingHandler);
			this.Resize += new System.EventHandler(this.ResizeHandler);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveHandler);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		/// <summary>
		/// Repaints the drag preview at the last mouse position before acting, so the ghost area is
		/// cleared even when the click is rejected.
		/// </summary>
		private void MouseUpHandler(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			mouseDrag=false;
			Invalidate(GetStoneBoundingRectangle(
				ScreenToBoard(new Point(mouseX,mouseY))));
		
			try
			{ 
				Point scree = new Point(e.X,e.Y);
				FreePoint board=ScreenToBoard(scree);
				if(e.Button==MouseButtons.Left)
				{
					// A null result means the point is inside the board; a left click on an edge
					// or outside places nothing.
					if(myDoc.PointOutsideBoard(board)==null)
					{
						if(!myDoc.IsAllowedToPlace())
							FreeGoMain.ShowMessageBox("It is not your turn.");
						else
						{
							try
							{
								string errMsg="";
								// A non-null result is the position the stone will actually go to,
								// which may differ from the clicked point; on null, errMsg holds
								// the reason.
								FreePoint targetPoint=myDoc.AttemptStonePlacement(board,ref errMsg);
								if(targetPoint!=null)
									myDoc.PlaceNewStone(targetPoint,true);
								else
									FreeGoMain.ShowMessageBox(errMsg);
							}
							catch(BugException ex)
							{
								FreeGoMain.ShowMessageBox(ex.Message+"\n"+"This is a bug.");
							}
						}//if(!myDoc.IsAllowedToPlace())
					} // if(myDoc.PointOutsideBoard(board)==null)
				} // if(e.Button==MouseButtons.Left)
				else if(e.Button==MouseButtons.Right)
				{
					if(myDoc.DeleteOnRightClick)
					{
						Stone st;
						if((st=myDoc.StoneOverPoint(board))!=null)
						{
							myDoc.RemoveStone(st,true);
						}
					}
					else
					// Normal selection behaviour
					{
						/*
						 * No more than 2 objects may be selected:
						 * - stones are never deleted because of that, and
						 * - edges are never grown because of that.
						 */

						/*
						 * Selecting or deselecting objects implictly does
						 * an Invalidate(xxx) for the appropriate xxx.
						 */
						Stone st;
						if((st=myDoc.StoneOverPoint(board))!=null)
						{
							// Holds the selection at two items: a third is refused with a message,
							// but an already selected item can always be toggled off.
							if((myDoc.GetSelectionList().list.Count>=2)&&!st.IsSelected())
								FreeGoMain.ShowMessageBox(
									"You can not select more than two items. "+
									"Please de-select one and try again.");
							else
								myDoc.ToggleSelection(st);
						}
						else
						{
							Edge ed;
							// Reached only when no stone is under the click; a non-null edge means
							// the click landed on a board border.
							if((ed=myDoc.PointOutsideBoard(board))!=null)
							{
								// Clicked on an edge.
								if((myDoc.GetSelectionList().list.Count>=2)&&!ed.IsSelected())
									FreeGoMain.ShowMessageBox(
										"You can not select more than two items. "+
										"Please de-select one and try again.");
								else
									myDoc.ToggleSelection(ed);
							}
						}// If clicked into empty space, do nothing.
					}// if(doc.DeleteOnRightClick)
				}// if(e.Button==MouseButtons.Right)
	 		}
			catch(Exception ex)
			{
				// Any other failure during a click is shown to the user rather than ending the
				// message loop.
				FreeGoMain.ShowMessageBox(ex.ToString());
			}
		}

		private Rectangle GetTopRect()
		{
			// The extra 20 pixels are the two edge strips of edgeSize each, so the frame spans the
			// whole board plus both borders.
			return new Rectangle(0,0,
				GetBoardViewSize()+20,edgeSize);
		}

		private Rectangle GetLeftRect()
		{
			return new Rectangle(0,0,
				edgeSize,GetBoardViewSize()+20);
		}

		private Rectangle GetBottomRect()
		{
			return new Rectangle(0,
				GetBoardViewSize()+edgeSize,
				GetBoardViewSize()+20,edgeSize);
		}

		private Rectangle GetRightRect()
		{
			return new Rectangle(GetBoardViewSize()+edgeSize,0,
				edgeSize,GetBoardViewSize()+20);
		}

		private Rectangle GetTopSelectRect()
		{
			// A one-pixel line at offset 5, half of edgeSize, marks the middle of the strip when
			// the edge is selected.
			return new Rectangle(0,5,
				GetBoardViewSize()+20,1);
		}

		private Rectangle GetLeftSelectRect()
		{
			return new Rectangle(5,0,
				1,GetBoardViewSize()+20);
		}

		private Rectangle GetBottomSelectRect()
		{
			return new Rectangle(0,
				GetBoardViewSize()+edgeSize+5,
				GetBoardViewSize()+20,1);
		}

		private Rectangle GetRightSelectRect()
		{
			return new Rectangle(GetBoardViewSize()+edgeSize+5,
				0,1,GetBoardViewSize()+20);
		}

		/// <summary>
		/// Make the given graphics context draw the given stone.
		/// </summary>
		public void Draw1Stone(Stone st,Graphics g)
		{
			try 
			{ 
				using(SolidBrush brush=new SolidBrush(st.GetDrawingColour()))
					g.FillEllipse(brush,
						GetStoneBoundingRectangle(st));
				if(st.IsSelected())
				{
					Rectangle rectan=GetStoneBoundingRectangle(st);
					int wide=rectan.Width;
					// The gray centre is inset by a third of the width on each side, so with a
					// 30-pixel stone it is a 10-pixel disc.
					Rectangle inner_rect=new Rectangle(
						rectan.Left+wide/3,
						rectan.Top+wide/3,
						rectan.Width-2*(wide/3),
						rectan.Height-2*(wide/3));
					g.FillEllipse(Brushes.Gray,inner_rect);
				}
			}
			catch(Exception e)
			{
				FreeGoMain.ShowMessageBox("Exception in drawing stone: '"+e+"'.");
			}
		}

		/// <summary>
		/// Make the given graphics context draw a halo around the given stone.
		/// The halo can not be part of the stone's own drawing because it
		/// may be partially outside the rectangle of the stone.
		/// </summary>
		public void DrawHalo(Stone st,Graphics g)
		{
			try 
			{ 
				g.FillEllipse(Brushes.Goldenrod,
					GetHaloBoundingRectangle(st));
			}
			catch(Exception e)
			{
				FreeGoMain.ShowMessageBox("Exception in drawing halo: '"+e+"'.");
			}
		}
  
		/// <summary>
		/// The Paint event handler assigned to every FreeGoView. It paints the light green
		/// area beside the board, the halos and stones, and the outer edges of the board
		/// with their selection marks, and lays out the chat controls.
		/// </summary>
		private void PaintHandler(object sender,System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle clip=e.ClipRectangle;
			// Widened by one pixel because stone rectangles are rounded outward and may reach one
			// pixel past the clip.
			clip.Inflate(1,1); // To catch round-off errors
			try
			{
				// Fills the spare area beside or below the square board; with a square client area
				// neither branch runs.
				if(GetWidth()>GetHeight() && clip.Right>GetHeight())
					e.Graphics.FillRectangle(Brushes.LightGreen,
						GetHeight(),0,GetWidth()-GetHeight(),GetHeight());
				else if(GetWidth()<GetHeight()&& clip.Bottom>GetWidth())
					e.Graphics.FillRectangle(Brushes.LightGreen,
						0,GetWidth(),GetWidth(),GetHeight()-GetWidth());
			}
			catch(Exception ex)
			{
				FreeGoMain.ShowMessageBox("Exception in light green stuff painting: '"+ex.ToString()+"'."); 
			}
			// The halos first:
			foreach(Stone st in myDoc.Game.stoneList)
			{
				Rectangle haloRect=GetHaloBoundingRectangle(st);
				haloRect.Inflate(1,1);
				if(haloRect.IntersectsWith(clip))
					DrawHalo(st,e.Graphics);
			}
			// Then the actual stones:
			foreach(Stone st in myDoc.Game.stoneList)
			{
				Rectangle stoneRect=GetStoneBoundingRectangle(st);
				stoneRect.Inflate(1,1);
				if(stoneRect.IntersectsWith(clip))
					Draw1Stone(st,e.Graphics);
			}
			Brush gray=Brushes.Gray;
			Brush selected=Brushes.Black;
			// The edge strips are painted after the stones so that stones near the border are cut
			// off by the frame.
			if(clip.IntersectsWith(GetLeftRect()))
				e.Graphics.FillRectangle(gray,GetLeftRect());
			if(clip.IntersectsWith(GetTopRect()))
				e.Graphics.FillRectangle(gray,GetTopRect());
			if(clip.IntersectsWith(GetRightRect()))
				e.Graphics.FillRectangle(gray,GetRightRect());
			if(clip.IntersectsWith(GetBottomRect()))
				e.Graphics.FillRectangle(gray,GetBottomRect());
			if(clip.IntersectsWith(GetLeftSelectRect()) && (myDoc.Game.left.IsSelected()))
				e.Graphics.FillRectangle(selected,GetLeftSelectRect());
			if(clip.IntersectsWith(GetTopSelectRect()) && (myDoc.Game.top.IsSelected()))
				e.Graphics.FillRectangle(selected,GetTopSelectRect());
			if(clip.IntersectsWith(GetRightSelectRect()) && (myDoc.Game.right.IsSelected()))
				e.Graphics.FillRectangle(selected,GetRightSelectRect());
			if(clip.IntersectsWith(GetBottomSelectRect()) && (myDoc.Game.bottom.IsSelected()))
				e.Graphics.FillRectangle(selected,GetBottomSelectRect());

			// The chat controls are laid out during painting, to the right of the board frame, and
			// take the rest of the width.
			tbLog.Left=GetBoardViewSize()+20+1;
			tbLog.Width=ClientSize.Width-tbLog.Left;
			tbLog.Height=ClientSize.Height-tbChatInput.Height-15;
			tbChatInput.Left=tbLog.Left;
			tbChatInput.Top=tbLog.Top+tbLog.Height+edgeSize;
			tbChatInput.Width=tbLog.Width;
		}

		private void ClosingHandler(object sender,CancelEventArgs e)
		{
			// The view is detached from the document before Windows finishes closing it, so the
			// document never repaints a closed view.
			myDoc.RemoveView(this);
			/* It is Windows that does the closing, causing ClosedHandler
			 * to be called next upon closing. 
			 */
		}
		
		private void ClosedHandler(object sender,EventArgs e)
		{
			// Only when the last MDI child closes are the main window's buttons disabled and the
			// connection dropped; the closing view is still among the MDI children here.
			if(Array.TrueForAll(mainWin.MdiChildren,child=>child==this))
			{
				mainWin.DisableItems();
				if(myDoc.IsConnected())
					myDoc.Disconnect();
			}
		}
		
		/// <summary>
		/// Provide document access to outside world.
		/// </summary>
		public FreeGoDoc GetDocument()
		{
			return myDoc;
		}
		
		/// <summary>
		/// Efficiently mark this stone so that it will be repainted
		/// on the next screen refresh.
		/// </summary>
		public void InvalidateFromStone(Stone stone)
		{
			// A null stone invalidates the whole view. The halo rectangle is used because it
			// contains the stone rectangle.
			if(stone!=null)
				Invalidate(GetHaloBoundingRectangle(stone));
			else
				Invalidate();
		}

		/// <summary>
		/// Efficiently mark this edge so that it will be repainted
		/// on the next screen refresh.
		/// </summary>
		public void InvalidateFromEdge(Edge edge)
		{
			if(edge==myDoc.Game.top)
				Invalidate(GetTopRect());
			else if(edge==myDoc.Game.left)
				Invalidate(GetLeftRect());
			else if(edge==myDoc.Game.bottom)
				Invalidate(GetBottomRect());
			else if(edge==myDoc.Game.right)
				Invalidate(GetRightRect());
		}

		// -------------------------
		// SCREEN GEOMETRY FUNCTIONS
		// -------------------------

		private int GetWidth()
		{
			return ClientSize.Width;
		}
		
		private int GetHeight()
		{
			return ClientSize.Height;
		}
		
		/// <summary>
		/// This private function returns the length of a side of the square which subtends
		/// the board within the client area. It does not include the boundary pixels around
		/// the board (because that counts as outside the board.)
		/// At least minChatWidth pixels are left over for the chat window.
		/// </summary>
		private int GetBoardViewSize()
		{
			int gbvs;
			// Uses the width minus the chat reserve when that is the smaller side. 20 is taken off
			// for the two edge strips; a result of zero or less gives 1, so later divisions never
			// see zero.
			if(GetWidth()-minChatWidth<GetHeight())
				gbvs=GetWidth()-minChatWidth-20;
			else
				gbvs=GetHeight()-20;
			if(gbvs<=0)
				return 1;
			else
				return gbvs; // The +20 and -20 both off-sets the boundary frame
		}
		
		/// <summary>
		/// Function converts screen to board co-ordinates:
		/// takes an absolute coordinate of a point on the
		/// screen, and returns the abosulte coordinate of
		/// the Stone whose stonebounding rectangle contains
		/// the screen point. Inverse of BoardToScreen(), which
		/// see.
		/// </summary>
		/// <param name="d">The absolute horizontal or vertical coordinate of a pixel on the screen.
		/// It has int resolution, because measured in pixels.</param>
		/// <returns>Absolute horizontal or vertical coordinate on the board</returns>
		private long ScreenToBoard(int d)
		{
			try
			{
				// The board spans 65529 units. With a 600-pixel board, pixel 310 gives
				// t=300*65529=19658700, and t/600 is 32764, near the middle.
				long t=(d-edgeSize)*65529L;
				/* This is an 'absolute screen coordinate',
					in units of 65529-ths of a board. */
				long dsh=t/GetBoardViewSize();
				/* Now dsh is the value we would have to return if
					GetBoardViewSize() divided t exactly without rounding off. The
					point we have to test is the one roundoff higher or lower in
					magnitude than dsh. */
				long dshalf;
				// The same quotient as one pixel further on; returning the average of the two
				// picks board units near the centre of the pixel.
				dshalf=((t+65529L-1)/GetBoardViewSize());
				return (dsh+dshalf)/2;
			}
			catch(System.DivideByZeroException)
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Function converts board to screen coordinates; takes
		/// an additional flag which says to round up when the
		/// equation gives something not exact.
		/// Inverse of ScreenToBoard(), which see.
		/// </summary>
		private int BoardToScreen(long d,bool bUp)
		{
			try
			{
				long t=d*GetBoardViewSize();
				long dsh=65529;
				int si=(int)(t/dsh);
				// bUp rounds partial pixels up, so lower-right corners give a rectangle that fully
				// contains the shape.
				if(bUp && (t%dsh)!=0)
					si++;
				// Shifted by edgeSize because the board starts after the left and top edge strips.
				return si+edgeSize;
			}
			catch(System.DivideByZeroException)
			{
				return -1;
			}
		}
		
		/// <summary>
		/// Returns the corresponding point in
		/// the board co-ordinate system to
		/// the given screen point P, which is
		/// taken from the mouse co-ordinates.
		/// </summary>
		private FreePoint ScreenToBoard(Point p)
		{
			try
			{
				return new FreePoint(ScreenToBoard(p.X),ScreenToBoard(p.Y));
			}
			catch(System.DivideByZeroException)
			{
				return new FreePoint(0,0);
			}
		}
		
		/// <summary>
		/// Returns the corresponding point in the
		/// screen co-ordinate system to the given
		/// FreePoint <CODE>free</CODE>
		/// </summary>
		private Point BoardToScreen(FreePoint free,bool bUp)
		{
			try
			{
				return new Point(BoardToScreen(free.X,bUp),BoardToScreen(free.Y,bUp));
			}
			catch(System.DivideByZeroException)
			{
				return new Point(-1,-1);
			}
		}
		
		/// <summary>
		/// Returns the rectangle circumscribing the
		/// given FreePoint <CODE>st</CODE> (which is
		/// interpreted as being the centre of a square
		/// with half-side <CODE>radi</CODE>)
		/// in absolute screen coordinates.
		/// </summary>
		private Rectangle GetGeneralBoundingRectangle(FreePoint st,long radi)
		{
			// The top-left corner rounds down and the bottom-right rounds up, so the pixel
			// rectangle never falls short of the circle.
			FreePoint LeftTop=new FreePoint(st.X-radi,st.Y-radi);
			FreePoint RightBottom=new FreePoint(st.X+radi,st.Y+radi);
			Point spotlights1=BoardToScreen(LeftTop,false);
			Point spotlights2=BoardToScreen(RightBottom,true);
			return new Rectangle(spotlights1.X,spotlights1.Y,
				spotlights2.X-spotlights1.X,
				spotlights2.Y-spotlights1.Y);
		}
		
		private Rectangle GetStoneBoundingRectangle(FreePoint st)
		{
			// The stone radius is 3640 board units, the same value Edge.OverlapsStone uses.
			return GetGeneralBoundingRectangle(st,3640L);
		}
		private Rectangle GetHaloBoundingRectangle(FreePoint st)
		{
			// The halo radius of 7281 is about twice the stone radius, so halos stretch past their
			// stone's rectangle.
			return GetGeneralBoundingRectangle(st,7281L);
		}
		
		/// <summary>
		/// Repaints the whole view whenever the window
		/// is resized in some way.
		/// </summary>
		private void ResizeHandler(object sender,System.EventArgs e)
		{
			Invalidate();								
		}
		
		/// <summary>
		/// Tells us the mouse has moved: while dragging, the stone areas at the
		/// new and the old position are repainted. Then the mouse co-ordinates
		/// are updated.
		/// </summary>
		private void MouseMoveHandler(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			// While dragging, repaints the preview at both the new and the previous position so no
			// trace is left behind.
			if(mouseDrag==true)
			{
				Point scree = new Point(e.X,e.Y);
				FreePoint board=ScreenToBoard(scree);
				Invalidate(GetStoneBoundingRectangle(board));
				scree = new Point(mouseX,mouseY);
				board=ScreenToBoard(scree);
				Invalidate(GetStoneBoundingRectangle(board));
			}
			// Updated even when no drag is in progress, so MouseUp always knows where the pointer
			// was last.
			mouseX=e.X;
			mouseY=e.Y;
		}
		
		/// <summary>
		/// Callback for the down-clicking mouse
		/// </summary>
		private void MouseDownHandler(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button starts a drag preview; right clicks are handled only in
			// MouseUp.
			if(e.Button==MouseButtons.Left)
			{
				mouseDrag=true;
				mouseX=e.X;
				mouseY=e.Y;
				Invalidate(GetStoneBoundingRectangle(
					ScreenToBoard(new Point(e.X,e.Y))));
			}
		}
	}//End of class FreeGoView

}//End of namespace FreeGo
