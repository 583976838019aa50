/*
 * Reveals a control by growing it from zero along one axis, a fixed step per timer tick, until it
 * reaches its recorded size. ShowWithAnimation records the full size, collapses the chosen
 * dimension to zero, shows the control and starts the timer; OnTimerTick grows it and stops the
 * timer once the size is reached. For Top and Left the control's position moves back by each step,
 * so the bottom or right edge stays fixed and the control extends upward or leftward. All state is
 * static, so one control animates at a time and showing another takes over the timer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using WUL.Ctrls;

public static class ControlAnimator
{
    /// <summary>
    /// Pixels added per tick; at a 10 ms interval a 100-pixel height reaches full size after seven
    /// ticks (15, 30 … 90, then 105 is clamped to 100, so the last tick adds 10).
    /// </summary>
    static int Step = 15;
    static Timer timer = null;
    static GControl animatedControl = null;
    static AnchorStyles growFrom = AnchorStyles.None;
    /// <summary>
    /// Target size of the animated control; it is only re-read when a different control is shown,
    /// because hiding mid-animation leaves the control shrunken and re-measuring it then would
    /// record the partial size.
    /// </summary>
    static Size fullSize;

    static void OnTimerTick(object sender, EventArgs e)
    {
        int newLength = 0, delta = 0;

        switch (growFrom)
        {
            case AnchorStyles.Top:
            case AnchorStyles.Bottom:
                newLength = animatedControl.Height + Step;
                // Overshooting the recorded height ends the animation; clamping makes the final
                // step smaller than Step.
                if (newLength > fullSize.Height)
                {
                    timer.Stop(); newLength = fullSize.Height;
                }
                // Delta is the real growth this tick, so the position shift below matches the size
                // change exactly.
                delta = newLength - animatedControl.Height;
                animatedControl.Height += delta;
                // Moving Top up by the same amount keeps the bottom edge where it was before
                // collapsing.
                if (growFrom == AnchorStyles.Top)
                    animatedControl.Top -= delta;
                break;
            case AnchorStyles.Left:
            case AnchorStyles.Right:
                newLength = animatedControl.Width + Step;
                if (newLength > fullSize.Width)
                {
                    timer.Stop(); newLength = fullSize.Width;
                }
                delta = newLength - animatedControl.Width;
                animatedControl.Width += delta;
                if (growFrom == AnchorStyles.Left)
                    animatedControl.Left -= delta;
                break;
        }
    }

    public static void ShowWithAnimation(GControl ctrl, bool show, AnchorStyles anchorStyle = AnchorStyles.None)
    {
        // Without an edge the visibility is set directly with no animation.
        if (anchorStyle == AnchorStyles.None)
        {
            ctrl.Visible = show;
        }
        else
        {
            if (!show)
            {
                // Hiding stops the animation and leaves the control at whatever size it had
                // reached.
                if (timer != null)
                    timer.Stop();
                ctrl.Hide();
                return;
            }
            else
            {
                EnsureTimer();

                if (animatedControl != ctrl)
                {
                    fullSize = new Size(ctrl.Width, ctrl.Height);
                }

                animatedControl = ctrl;
                growFrom = anchorStyle;

                switch (anchorStyle)
                {
                    case AnchorStyles.Top:
                    case AnchorStyles.Bottom:
                        if (anchorStyle == AnchorStyles.Top)
                        {
                            // Shifting down by the full height puts the top at the old bottom
                            // edge; the ticks then move it back up as the height grows.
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
                timer.Start();
            }
        }
    }

    private static void EnsureTimer()
    {
        if (timer == null)
        {
            // The timer is created once and reused for every later animation.
            timer = new Timer() { Interval = 10 };
            timer.Tick += new EventHandler(OnTimerTick);
        }
    }
}
