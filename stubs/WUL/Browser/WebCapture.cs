// Stand-in for the maker's WUL web-page capture (IViewObject drawing of an Internet Explorer instance). No
// browser engine draws pages here, so the shot is a blank white image of the requested area.
using System.Drawing;

namespace WUL.Ctrls
{
    public class WebCapture
    {
        public Bitmap GetWebBrowserScreenShot(object activeXInstance, Rectangle area)
        {
            Bitmap bitmap = new Bitmap(area.Width, area.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
            }
            return bitmap;
        }
    }
}
