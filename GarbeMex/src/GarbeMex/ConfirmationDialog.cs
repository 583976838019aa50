using System;
using System.Diagnostics;
using System.Windows.Forms;
using GarbeMex.Register;
using ZALRELIN.Common;

namespace GarbeMex
{
    /// <summary>
    /// The trial gates: an unregistered copy is shown TrialLimitForm before a limited feature.
    /// </summary>
    public static class ConfirmationDialog
    {
        /// <summary>
        /// Cached by Initialize; until that runs, smethod_1 reports the copy as unregistered.
        /// </summary>
        private static bool registered;

        public static void Initialize()
        {
            registered = LicenseService.IsRegistered();
            Trace.WriteLine("ConfirmationDialog.Initialize, registered: " + registered);
        }

        /// <summary>Whether this copy is registered.</summary>
        public static bool smethod_1()
        {
            return registered;
        }

        /// <summary>The gate of a limited feature: a registered copy goes on; otherwise TrialLimitForm shows the level's
        /// limit and the caller goes on through Continue (or once Register has registered the copy).</summary>
        public static bool Confirm(IWin32Window owner, Level level)
        {
            if (smethod_1())
            {
                return true;
            }
            // OK leads to the register dialog, whose result decides; otherwise only Yes lets the
            // caller go on.
            DialogResult result = TrialLimitForm.ShowTrialDialog(level, owner);
            if (result == DialogResult.OK)
            {
                return RegisterForm.ShowRegisterDialog(owner);
            }
            return result == DialogResult.Yes;
        }

        /// <summary>The download gate: the trial's download count (Level0).</summary>
        public static bool CheckURL(IWin32Window owner)
        {
            return Confirm(owner, Level.Level0);
        }

        /// <summary>The gate of a feature the trial limits by level (the playlist download: Level6).</summary>
        public static bool CheckNetworkAnyNotify(IWin32Window owner, Level level)
        {
            return Confirm(owner, level);
        }
    }
}
