/*
 * Lets a Windows Forms control adopt a native window that was created elsewhere, by calling
 * Control's non-public WindowAssignHandle and WindowReleaseHandle through reflection. After
 * adopting a window, AssignNativeHandle makes the window class's double-click style match the
 * control's StandardDoubleClick style. Both methods throw when the reflected method is absent, so
 * callers check CanAssignNativeHandle first.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WUL.Forms;

namespace ZALRELIN.UI.MediaPlay
{
	[ToolboxItem(false)]
	[DesignerCategory("Code")]
	public class HandleAssigningControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// Looked up once for the type; it is false where Control has no such method, and
		/// subclasses then take another path.
		/// </summary>
		protected static readonly bool CanAssignNativeHandle = typeof(Control).GetMethod("WindowAssignHandle", BindingFlags.Instance | BindingFlags.NonPublic) != null;

		protected void AssignNativeHandle(IntPtr windowHandle, bool ownHandle)
		{
			MethodInfo method = typeof(Control).GetMethod("WindowAssignHandle", BindingFlags.Instance | BindingFlags.NonPublic);
			if(method != null) 
			{
				method.Invoke(this, new Object[]{windowHandle, ownHandle});
				
				//当handle创建后，设置类的默认双击事件
				HandleRef handleRef = new HandleRef(this, windowHandle);
				
				// 为类添加ClassStyles.DoubleClicks属性，开始双击事件
				int classStyle = (int)Win32NativeMethods.GetClassLong(handleRef, Win32NativeMethods.GCL_STYLE);
				int oldClassStyle = classStyle;

				if(GetStyle(ControlStyles.StandardDoubleClick))
				{
					classStyle |= 8; // CS_DBLCLKS
				}
				else 
				{ 
					classStyle = classStyle & ~8; // CS_DBLCLKS
				}
				
				// The class style is shared by every window of that class, so it is written only
				// when the bit really changed.
				if(classStyle != oldClassStyle)
				{
					Win32NativeMethods.SetClassLong(new HandleRef(this, Handle), Win32NativeMethods.GCL_STYLE, (IntPtr)classStyle);
				}
			}
			else 
			{
				throw new Exception("The WindowAssignHandle method not Found.");
			}
		}
		
		protected void ReleaseNativeHandle()
		{
			MethodInfo method = typeof(Control).GetMethod("WindowReleaseHandle", BindingFlags.Instance | BindingFlags.NonPublic);

			if(method == null) 
			{
				throw new Exception("The WindowReleaseHandle method not Found.");
			}
			
			method.Invoke(this, new Object[]{});
		}		
	}
}
