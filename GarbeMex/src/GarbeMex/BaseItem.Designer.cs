namespace GarbeMex
{
	partial class BaseItem
	{
		protected System.ComponentModel.IContainer components = null;
		protected WUL.Ctrls.GImage imgThumb;
		protected WUL.Ctrls.GLabel lblTitle;
		protected WUL.Ctrls.GWizardControl statePages;
		protected WUL.Ctrls.GWizardPage normalPage;
		protected WUL.Ctrls.GImage imgDuration;
		protected WUL.Ctrls.GImage imgSize;
		protected WUL.Ctrls.GImage imgFormat;
		protected WUL.Ctrls.GImage imgResolution;
		protected WUL.Ctrls.GLabel lblDuration;
		protected WUL.Ctrls.GLabel lblSize;
		protected WUL.Ctrls.GLabel lblFormat;
		protected WUL.Ctrls.GLabel lblResolution;
		protected WUL.Ctrls.GButton btnStart;
		protected WUL.Ctrls.GImage imgTaskState;
		protected WUL.Ctrls.GLabel lblTaskState;
		protected WUL.Ctrls.GWizardPage processPage;
		protected WUL.Ctrls.GProgressBar progress;
		protected WUL.Ctrls.GLabel lblProcessDesc;
		protected WUL.Ctrls.GButton btnWork;
		protected WUL.Ctrls.GButton btnRemove;
		protected WUL.Ctrls.GImage imgLine;
		protected WUL.Ctrls.GPanel pnlThumbFrame;
		protected WUL.Ctrls.GPanel pnlPlayMedia;
		protected WUL.Ctrls.GButton btnPlay;
	}
}
