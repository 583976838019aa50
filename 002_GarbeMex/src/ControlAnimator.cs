using System;
using System.Windows.Forms;
using System.Drawing;
using WUL.Ctrls;

public static class ControlAnimator
{
    static int Smallest = 15;
    static Timer timerStart = null;
    static GControl toggleV = null;
    static AnchorStyles anchorStyleA = AnchorStyles.None;
    static Size previousSize;

    static void __onTimerStart(object sender, EventArgs e)
    {
        int subLong = 0, addLong = 0;

        switch (anchorStyleA)
        {
            case AnchorStyles.Top:
            case AnchorStyles.Bottom:
                subLong = toggleV.Height + Smallest;
                if (subLong > previousSize.Height)
                {
                    timerStart.Stop(); subLong = previousSize.Height;
                }
                addLong = subLong - toggleV.Height;
                toggleV.Height += addLong;
                if (anchorStyleA == AnchorStyles.Top)
                    toggleV.Top -= addLong;
                break;
            case AnchorStyles.Left:
            case AnchorStyles.Right:
                subLong = toggleV.Width + Smallest;
                if (subLong > previousSize.Width)
                {
                    timerStart.Stop(); subLong = previousSize.Width;
                }
                addLong = subLong - toggleV.Width;
                toggleV.Width += addLong;
                if (anchorStyleA == AnchorStyles.Left)
                    toggleV.Left -= addLong;
                break;
        }
    }

    public static void ShowWithAnimation(GControl ctrl, bool show, AnchorStyles anchorStyle = AnchorStyles.None)
    {
        if (anchorStyle == AnchorStyles.None)
        {
            ctrl.Visible = show;
        }
        else
        {
            if (!show)
            {
                if (timerStart != null)
                    timerStart.Stop();
                ctrl.Hide();
                return;
            }
            else
            {
                __onDelay();

                if (toggleV != ctrl)
                {
                    previousSize = new Size(ctrl.Width, ctrl.Height);
                }

                toggleV = ctrl;
                anchorStyleA = anchorStyle;

                switch (anchorStyle)
                {
                    case AnchorStyles.Top:
                    case AnchorStyles.Bottom:
                        if (anchorStyle == AnchorStyles.Top)
                        {
                            ctrl.Top += ctrl.Height;
                        }
                        ctrl.Height = 0;
                        break;
                    case AnchorStyles.Left:
                    case AnchorStyles.Right:
                        if (anchorStyle == AnchorStyles.Left)
                        {
                            ctrl.Left += ctrl.Width;
                        }
                        ctrl.Width = 0;
                        break;
                }

                ctrl.Show();
                timerStart.Start();
            }
        }
    }

    private static void __onDelay()
    {
        if (timerStart == null)
        {
            timerStart = new Timer() { Interval = 10 };
            timerStart.Tick += new EventHandler(__onTimerStart);
        }
    }
}
