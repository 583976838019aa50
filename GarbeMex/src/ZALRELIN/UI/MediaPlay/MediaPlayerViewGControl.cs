/*
 * Keeps a MediaPlayerViewControl lined up over this control's area while the player window is a
 * child of the TopControl container, or a floating popup, rather than of this control.
 * SetPlayerWindow adds the player window to the container or removes it, and subscribes to the
 * container's move and resize events. UpdatePlayerBounds maps this control's client rectangle to
 * screen coordinates and, unless floating, to container coordinates. Visibility changes create or
 * release the player window's handle. While DockingLock is true, repositioning is suspended, and
 * clearing the lock applies it again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;

namespace ZALRELIN.UI.MediaPlay
{
	/// <summary>
	/// Control player window. This class provides and player window that
	/// can easily be placed on an requested control window.
	/// </summary>
	[ToolboxItem(true)]
	public class MediaPlayerViewGControl : GControl
	{
		private MediaPlayerViewControl playerWindow;
		
		private bool floatWindow;
		
		private bool dockingLock;

		public MediaPlayerViewGControl() 
		{
			playerWindow = new MediaPlayerViewControl();
			playerWindow.TabStop = false;
			
			this.SetStyle(ControlStyles.Selectable, false);
			this.TabStop = false;
			this.Pressable = false;
			
			this.BackColor = Color.Black;
		}
		
		protected override void Dispose(bool disposing) 
		{
			// Unhooks the container events that SetPlayerWindow attached before the player window
			// is disposed.
			Control containerControl = TopControl;
			if(containerControl != null) 
			{
				containerControl.LocationChanged -= new EventHandler(OnContainerControlLocationChanged);
				containerControl.SizeChanged -= new EventHandler(OnContainerControlSizeChanged);
			}
			
			if(playerWindow != null) 
			{
				playerWindow.Dispose();
				playerWindow = null;
			}
			
			base.Dispose(disposing);
		}
		
		protected override void OnCreateControl() 
		{
			base.OnCreateControl();
			
			Color backColor = this.BackColor;
			// Only a fully opaque back color (alpha 255) is passed on to the player window.
			if(backColor.A == 255) 
			{
				playerWindow.BackColor = backColor;
			}
			
			if(floatWindow) 
			{
				// A floating window gets the container handle as its owner, and this call also
				// creates the player window.
				playerWindow.SetOwnerHandle(this.ContainerHandle);
			}
		}

		private void InitializePlayerWindow()
		{
			SetPlayerWindow(playerWindow);
		}
		
		private void SetPlayerWindow(MediaPlayerViewControl playerWindowCtrl)
		{
			if(dockingLock) 
			{
				return;
			}
			
			this.playerWindow = playerWindowCtrl;
			
			UpdatePlayerBounds();
			if(playerWindow != null && playerWindow.Player != null)
			{
				Control containerControl = TopControl;
				// Removing each handler before adding it keeps it attached exactly once across
				// repeated calls.
				if(containerControl != null && playerWindowCtrl.Parent != containerControl) 
				{
					containerControl.LocationChanged -= new EventHandler(OnContainerControlLocationChanged);
					containerControl.LocationChanged += new EventHandler(OnContainerControlLocationChanged);
					containerControl.SizeChanged -= new EventHandler(OnContainerControlSizeChanged);
					containerControl.SizeChanged += new EventHandler(OnContainerControlSizeChanged);
					// A floating player window must not be in the container's Controls; otherwise
					// it is added there as a child.
					if(floatWindow) 
					{
						containerControl.Controls.Remove(playerWindowCtrl);
					}
					else 
					{
						containerControl.Controls.Add(playerWindowCtrl);
					}
				}

				// The player window is never shown in the designer, and otherwise follows this
				// control's visibility.
				playerWindowCtrl.Visible = !DesignMode && Visible;
			}
		}

		void OnContainerControlLocationChanged(object sender, EventArgs e)
		{
			UpdatePlayerBounds();
		}

		void OnContainerControlSizeChanged(object sender, EventArgs e)
		{
			UpdatePlayerBounds();
		}

		public void UpdatePlayerBounds()
		{
			if(dockingLock) 
			{
				return;
			}
			
			Control containerControl = this.TopControl;
			
			if(playerWindow != null && containerControl != null) 
			{
				Rectangle rectangle = this.ClientRectangle;
				
				// Example: client origin at screen (300,200) and the container's client origin at
				// screen (100,100) put a child player window at (200,100); a floating popup uses
				// (300,200) directly.
				Point pt = PointToScreen(rectangle.Location);
				if(!floatWindow) 
				{
					pt = containerControl.PointToClient(pt);
				}
				
				playerWindow.SetBounds(pt.X, pt.Y, rectangle.Width, rectangle.Height);
			}
		}

		private void OnParentClientSizeUpdated()
		{
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore (x, y, width, height, specified);
			
			if(!dockingLock) 
			{
				// Once created, the player window is docked and repositioned; before that only the
				// size is copied.
				if(this.Created) 
				{
					SetPlayerWindow(playerWindow);
				} 
				else 
				{
					this.playerWindow.Size = this.Size;
				}
			}
		}

		protected override void OnParentChanged(EventArgs eventArgs)
		{
			base.OnParentChanged(eventArgs);
			
			// After creation, a new parent re-docks the player window into the new top container.
			if(this.Created) 
			{
				SetPlayerWindow(playerWindow);
			}
		}

		protected override void OnParentLocationChanged(EventArgs eventArgs)
		{
			base.OnParentLocationChanged(eventArgs);
			
			UpdatePlayerBounds();
		}

		protected override void OnParentClientSizeChanged(EventArgs eventArgs)
		{
			base.OnParentClientSizeChanged(eventArgs);
			
			OnParentClientSizeUpdated();
		}

		protected override void OnVisibleChanged(EventArgs eventArgs)
		{
			base.OnVisibleChanged(eventArgs);
			
			if(playerWindow != null && !dockingLock) 
			{
				UpdatePlayerBounds();
				
				bool visible = this.Visible;
				
				IGControl container = this.TopContainer;
				// When the top container is visible, showing this control (re)creates the player
				// window under the container handle; hiding it releases the player window's handle
				// only if the container has no handle.
				if(container != null && container.Visible) 
				{
					if(visible) 
					{
						playerWindow.SetOwnerHandle(this.ContainerHandle);
					}
					else if(!container.IsHandleCreated) 
					{
						playerWindow.ReleaseWindowHandle();
					}
				}

				playerWindow.Visible = this.DesignMode ? false : visible;
			}
		}

		protected override void OnParentVisibleChanged(EventArgs eventArgs)
		{
			base.OnParentVisibleChanged(eventArgs);
			
			// Same steps as OnVisibleChanged, run when a parent's visibility changes.
			if(playerWindow != null && !dockingLock) 
			{
				UpdatePlayerBounds();
				
				bool visible = this.Visible;
				
				IGControl container = this.TopContainer;
				if(container != null && container.Visible) 
				{
					if(visible) 
					{
						playerWindow.SetOwnerHandle(this.ContainerHandle);
					}
					else if(!container.IsHandleCreated) 
					{
						playerWindow.ReleaseWindowHandle();
					}
				}

				playerWindow.Visible = this.DesignMode ? false : visible;
			}
		}

		//设置播放器的显示窗口是否独立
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
					// Passed on so that the player window switches its style at once.
					playerWindow.FloatWindow = value;
					
				}
			}
		}

		[Category("Multimedia")]
		[DefaultValue(null)]
		public MediaPlayerController Player
		{
			get 
			{
				return playerWindow.Player;
			}
			set 
			{
				playerWindow.Player = value;
				// Setting Player on the window recreates its handle, and InitializePlayerWindow
				// then re-docks and sizes it.
				SafeInvoke(new MethodInvoker(InitializePlayerWindow));				
			}
		}

		[Browsable(false)]
		public MediaPlayerViewControl PlayerWindow
		{
			get 
			{
				return playerWindow;
			}
		}
		
		[DefaultValue(true)]
		[Category("Multimedia")]
		public bool IsSourceView
		{
			get
			{
				return playerWindow.IsSourceView;
			}
			set
			{
				playerWindow.IsSourceView = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new string Text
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
		
		/// <summary>
		/// Returns the default size of the GControl.
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				return new Size(60, 60);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DockingLock
		{
			get 
			{
				return dockingLock;
			}
			set 
			{
				if(value != dockingLock) 
				{
					dockingLock = value;
					// Unlocking applies the docking and bounds updates that were skipped while
					// locked.
					if(!dockingLock) 
					{
						SetPlayerWindow(playerWindow);
					}
				}
			}
		}
	}
}
