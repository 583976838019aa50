/*
 * Hosts a video output window that a MediaPlayerController track supplies, inside a Windows Forms
 * control. Setting Player recreates the handle. CreateHandle then asks the player for a track
 * bound to the parent window, or to a hidden borderless form when floating, and adopts the track's
 * window as this control's handle. Where adoption is not possible, it creates its own window and
 * hands that to the track. UpdateWindow switches the adopted window between child and popup styles
 * to follow FloatWindow, SetFullScreen moves the control into a maximized borderless form and
 * back, and DestroyHandle removes the track from its owner.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Forms;

namespace ZALRELIN.UI.MediaPlay
{
	/// <summary>
	/// Summary description for MediaPlayerViewControl.
	/// </summary>
	[Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design")]
	[ToolboxItem(true)]
	public class MediaPlayerViewControl : HandleAssigningControl
	{
		private MediaPlayerController player;

		private MediaTrack view;
		
		private bool fullScreen;
		
		/// <summary>
		/// The borderless maximized form that holds the control while fullScreen is true; it is
		/// null otherwise.
		/// </summary>
		private Form fullscreenWindow;
		
		/// <summary>
		/// Captured on entering full screen and restored on leaving it, together with saveParent.
		/// </summary>
		private Rectangle saveBounds;
		
		private Control saveParent;
		
		private bool floatWindow;
		
		/// <summary>
		/// An explicit parent for UpdateWindow that takes precedence over Parent's handle; it is
		/// set by SetOwnerHandle.
		/// </summary>
		private IntPtr ownerHwnd;
		
		private bool isSourceView = true;
		

		public MediaPlayerViewControl()
		{
			// The player engine paints the window, so redraw on resize and full painting in
			// WM_PAINT are turned off; StandardDoubleClick also drives the class style set in
			// AssignNativeHandle.
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, false);
			this.SetStyle(ControlStyles.ContainerControl | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.StandardDoubleClick, true);

			this.TabStop = false;
			this.DoubleBuffered = false;
			
			this.BackColor = Color.Black;
		}

		/// <summary>
		/// Returns the required creation parameters when the handle to the control
		/// is created.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams baseParams = base.CreateParams;
				
				// 如果是单独的窗口，则去除窗口的父窗口，设置为弹出窗口
				if(floatWindow) 
				{
					baseParams.Style &= ~0x40000000;
					baseParams.Style |= unchecked((int)0x80000000);
					baseParams.Parent = System.IntPtr.Zero;
				}
				
				return baseParams;
			}
		}
		
		/// <summary>
		/// 设置窗口的父窗口(and create the widnow)
		/// </summary>
		/// <param name="hwnd"></param>
		public void SetOwnerHandle(IntPtr hwnd) 
		{
			// Stored before CreateControl so that, if that call creates the handle, UpdateWindow
			// inside CreateHandle uses this owner.
			ownerHwnd = hwnd;
			
			CreateControl();
		}

		
		protected override void CreateHandle()
		{
			if(player != null && !CanAssignNativeHandle)
			{
				// Mono has no WindowAssignHandle: the control keeps its own window and the engine draws into it.
				base.CreateHandle();
				// In this branch the track draws into this control's own window, sized to the
				// current bounds.
				view = player.Tracks().AddTrack(this.Handle, new TrackBounds(this.Bounds));
				view.SetEnabled(this.isSourceView);
			}
			else if(player != null) 
			{
				Form formWindow = null;
				
				IntPtr windowHandle = IntPtr.Zero;
				IntPtr parentHandle = IntPtr.Zero;
				Rectangle rect = this.Bounds;
				
				if (this.Parent != null)
				{
					parentHandle = this.Parent.Handle;
				}
				
				// A floating view must not be bound to the parent, so a hidden temporary form
				// gives the track a host window to be created on.
				if(floatWindow) 
				{
					formWindow = new Form();
					formWindow.FormBorderStyle = FormBorderStyle.None;
					formWindow.ShowInTaskbar = false;
					formWindow.Visible = false;
					windowHandle = formWindow.Handle;
				}
				else 
				{
					windowHandle = parentHandle;
				}
				
				view = player.Tracks().AddTrack(windowHandle, new TrackBounds(rect));
				view.SetEnabled(this.isSourceView);
				// ownHandle is passed as false; for this branch DestroyHandle removes the track
				// and skips base.DestroyHandle.
				AssignNativeHandle(view.Handle(), false);
				
				// Applies the child or popup style and the parent that match FloatWindow to the
				// adopted window.
				UpdateWindow();
				
				// The adopted window can already be showing, so it is hidden explicitly when the
				// control is not visible, with no move or resize.
				if(!this.Visible) 
				{
					Win32NativeMethods.SetWindowPos(new HandleRef(this, view.Handle()), Win32NativeMethods.NullHandleRef,
						0, 0, 0, 0,
						Win32NativeMethods.SWP_HIDEWINDOW
                        | Win32NativeMethods.SWP_NOMOVE
                        | Win32NativeMethods.SWP_NOSIZE);
				}

				if(formWindow != null) 
				{
					formWindow.Dispose();
					formWindow = null;
				}
			}
			else 
			{
				base.CreateHandle();
			}
		}

		/// <summary>
		/// 解除控件的所有关联
		/// </summary>
		protected override void DestroyHandle()
		{
			// With adoption, only the track is removed; without adoption the control owns its
			// window, which base.DestroyHandle destroys after the track is gone.
			if(view != null)
			{
				view.Owner().Tracks().RemoveTrack(view);
				view = null;
				if(!CanAssignNativeHandle)
				{
					base.DestroyHandle();
				}
			}
			else 
			{
				base.DestroyHandle();
			}
		}
		
		/// <summary>
		/// Public route to DestroyHandle; MediaPlayerViewGControl calls it when its container has
		/// no handle.
		/// </summary>
		public void ReleaseWindowHandle()
		{
			DestroyHandle();
		}
		
		private void UpdateWindow()
		{
			if(IsHandleCreated)
			{
				HandleRef handleRef = new HandleRef(this, this.Handle);
				
				IntPtr windowParent = IntPtr.Zero;
				// An owner given to SetOwnerHandle wins over the Windows Forms parent.
				if(ownerHwnd != IntPtr.Zero)
				{
					windowParent = ownerHwnd;
				}
				else if(this.Parent != null)
				{
					windowParent = this.Parent.Handle;
				}
				
				int style = (int)Win32NativeMethods.GetWindowLong32(handleRef, Win32NativeMethods.GWL_STYLE);
				
				// == binds tighter than ^, so this is true only when FloatWindow disagrees with
				// the current WS_POPUP bit; e.g. floatWindow true with the bit clear gives true ^
				// false = true, and the window is turned into a popup.
				if (floatWindow ^ (style & 0x80000000) == 0x80000000) 
				{
					int exStyle = (int)Win32NativeMethods.GetWindowLong32(handleRef, Win32NativeMethods.GWL_EXSTYLE);
					if (floatWindow) 
					{	
						style = (style | unchecked((int)0x80000000)) & ~0x40000000;
						exStyle |= Win32NativeMethods.WS_EX_TOOLWINDOW; // 设置弹出窗口这个窗口不显示在Taskbar中
						Win32NativeMethods.SetWindowLong32(handleRef, Win32NativeMethods.GWL_STYLE, style);
						Win32NativeMethods.SetWindowLong32(handleRef, Win32NativeMethods.GWL_EXSTYLE, exStyle);
						//设置为空,可以使父窗口先隐藏，后控件本身会变为可视
						Win32NativeMethods.SetParent(handleRef, new HandleRef(null, IntPtr.Zero)); // 清空控件与父窗口的关系,变为独立窗口
						Win32NativeMethods.SetWindowLong32(handleRef, Win32NativeMethods.GWL_HWNDPARENT, (int)windowParent);
					}
					else 
					{
						// Back to a child window: WS_CHILD set, WS_POPUP cleared and tool-window
						// style removed, then reparented into windowParent.
						style = (style | 0x40000000) & ~unchecked((int)0x80000000);
						exStyle &= ~Win32NativeMethods.WS_EX_TOOLWINDOW;
						Win32NativeMethods.SetWindowLong32(handleRef, Win32NativeMethods.GWL_STYLE, style);      //设置播放器的为子窗口
						Win32NativeMethods.SetWindowLong32(handleRef, Win32NativeMethods.GWL_EXSTYLE, exStyle);
						Win32NativeMethods.SetParent(handleRef, new HandleRef(null, windowParent));
					}
				}
			}
		}
		

		private bool OnPlayerWindowNotifyEvent()
		{
			return false;
		}
		
		/// <summary>
		/// Runs after every WM_PAINT and turns looping off once the player reports Stopped.
		/// </summary>
		private void OnPlayerViewPlayStop()
		{
			if(player != null  && player.State() == PlayState.Stopped) 
			{
				player.SetLooping(false);
			}
		}
		
		
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs previewKeyDownEventArgs)
		{
			base.OnPreviewKeyDown (previewKeyDownEventArgs);
			switch (previewKeyDownEventArgs.KeyCode) 
			{
				case Keys.Escape:
					// Marking Escape as an input key lets it reach OnKeyDown instead of being
					// consumed as a dialog key.
					previewKeyDownEventArgs.IsInputKey = true;
					return;
			}
		}
		
		protected override void OnKeyDown(KeyEventArgs keyEventArgs)
		{
			base.OnKeyDown (keyEventArgs);
			if(keyEventArgs.Handled) 
			{
				return;
			}
			
			switch (keyEventArgs.KeyCode) 
			{
				case Keys.F4:
					// Alt+F4 is marked handled whether or not full screen was on, so here it only
					// ever leaves full screen.
					if((keyEventArgs.Modifiers & Keys.Alt) == Keys.Alt) 
					{
						if(this.FullScreen) 
						{
							this.FullScreen = false;
						}
						keyEventArgs.Handled = true;
					}
					break;
				case Keys.Escape: // 退出全屏播放模式
					if(this.FullScreen) 
					{
						this.FullScreen = false;
					}
					break;
			}
		}
		
		protected override void WndProc(ref Message message)
		{
			switch (message.Msg) 
			{
				case Win32NativeMethods.WM_ERASEBKGND: 
				{
					// Until a view exists and the player is active, normal Control handling
					// applies; after that the message skips Control's WndProc and goes to the
					// default window procedure.
					if(view == null || !player.IsActive()) 
					{
						base.WndProc(ref message);
						return;
					}
				
					message.Result = (IntPtr)1;
					base.DefWndProc(ref message);
					break;
				}
				case Win32NativeMethods.WM_PAINT:
				{
					base.WndProc(ref message);
					OnPlayerViewPlayStop();
					break;
				}
				default:
				{
					base.WndProc(ref message);
					break;
				}
			}
		}

		/// <summary>
		/// Does nothing when the state is unchanged. Entering saves bounds and parent and shows a
		/// maximized borderless form owned by the current form, then moves the control into it;
		/// leaving restores parent and bounds and then closes that form.
		/// </summary>
		public void SetFullScreen(bool value)
		{
			if(value != fullScreen) 
			{
				fullScreen = value;
				
				HandleRef handleRef = new HandleRef(this, this.Handle);
				
				if(value) 
				{
					saveBounds = this.Bounds;
					saveParent = this.Parent;

					Form form = this.FindForm();
					if(form != null)
					{
						form.ActiveControl = null;
					}
				
					fullscreenWindow = new Form();
					fullscreenWindow.Text = "MediaPlayer Window";
					fullscreenWindow.FormBorderStyle = FormBorderStyle.None;
					fullscreenWindow.ShowInTaskbar = false;
					fullscreenWindow.WindowState = FormWindowState.Maximized;
                    // KeyPreview sends keys pressed anywhere in the full-screen form to
                    // fullscreenWindow_KeyDown first.
                    fullscreenWindow.KeyPreview = true;
					fullscreenWindow.KeyDown += new KeyEventHandler(fullscreenWindow_KeyDown);
					fullscreenWindow.Show(form);
					this.Parent = fullscreenWindow;
					this.Bounds = fullscreenWindow.ClientRectangle;
					this.Focus();
				}
				else 
				{
					// Parent and bounds are restored before the form is closed, so the control is
					// out of the form when it closes.
					this.Parent = saveParent;
					this.Bounds = saveBounds;
					// A fresh delegate still unsubscribes, because delegates compare equal by
					// target and method.
					fullscreenWindow.KeyDown -= new KeyEventHandler(fullscreenWindow_KeyDown);
					fullscreenWindow.Hide();
					fullscreenWindow.Close();
					fullscreenWindow = null;
				}
				this.Invalidate();
			}
		}

		private void fullscreenWindow_KeyDown(object sender, KeyEventArgs e)
		{
			if(sender != this) 
			{
				this.RaiseKeyEvent(this, e);
			}
		}

		[Category("Multimedia")]
		[DefaultValue(null)]
		public MediaPlayerController Player
		{
			get 
			{
				return player;
			}
			set 
			{
				if(value != player) 
				{
					player = value;
					// Recreating the handle makes DestroyHandle drop the old track and
					// CreateHandle build one for the new player, or a plain window when the player
					// is null.
					RecreateHandle();
				}
			}
		}
		
		[Browsable(false)]
		public MediaTrack PlayerView
		{
			get 
			{
				return view;
			}
		}

		/// <summary>
		/// 设置窗口是否独立
		/// </summary>
		public bool FloatWindow
		{
			get 
			{
				return floatWindow;
			}
			set
			{
				if(value != floatWindow) 
				{
					floatWindow = value;
					// Updates an existing window at once; before the handle exists, CreateParams
					// applies the floating style at creation.
					UpdateWindow();
				}
			}
		}
		
		
		[Category("Multimedia")]
		[DefaultValue(true)]
		public bool IsSourceView
		{
			get
			{
				return isSourceView;
			}
			set
			{
				// Stored so that a view created later starts enabled or disabled to match.
				isSourceView = value;
				if(view != null) 
				{
					view.SetEnabled(value);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("Multimedia")]
		public bool FullScreen
		{
			get 
			{
				return fullScreen;
			}
			set 
			{
				SetFullScreen(value);
			}
		}

		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get 
			{
				return base.Text;
			}
			set 
			{
				base.Text = value;
			}
		}
		
	}
}
