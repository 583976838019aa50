/*
 * Wraps a single GLabel that fills the control and shows centered text. LabelText reads and writes
 * that label's text, and font changes on the control are passed down to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;

[ToolboxItem(true)]
public class BgLabelControl : GUserControl {
    private IContainer components;

    private GLabel label;

    public string LabelText {
        get {
            return label.Text;
        }
        set {
            label.Text = value;
        }
    }

    public BgLabelControl() {
        InitializeComponent();
    }

    protected override void OnFontChanged(EventArgs e) {
        base.OnFontChanged(e);
        // The label gets its font set explicitly here, so a font set on the control, including the
        // Tahoma 9 set in InitializeComponent, reaches the label.
        label.Font = Font;
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        label = new GLabel();
        SuspendLayout();
        label.AutoSize = true;
        label.Dock = DockStyle.Fill;
        label.Location = new Point(0, 0);
        label.Name = "label";
        label.Size = new Size(60, 17);
        label.Text = "gBGLabel";
        label.TextAlign = ContentAlignment.MiddleCenter;
        base.AutoScaleDimensions = new SizeF(96f, 96f);
        base.AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Tahoma", 9f);
        ForeColor = Color.White;
        base.GControls.Add(label);
        base.Name = "GBGLabel";
        base.Size = new Size(60, 17);
        ResumeLayout(false);
        PerformLayout();
    }
}
