/*
 * Color table for ToolStripProfessionalRenderer that flattens the professional look into three
 * static colors. Every gradient property returns the same color for its begin, middle and end, so
 * strips, menus, margins and buttons paint as solid fills instead of gradients. Resting surfaces
 * use BackgroundColor, hover and selection use SelectedColor, and outlines and separators use
 * BorderColor. Pressed and checked buttons reuse the background color, so only hover changes a
 * button's fill.
 */
using System.Drawing;
using System.Windows.Forms;
using GarbeMex;

public sealed class LightBlueColorTable : ProfessionalColorTable {
    /// <summary>
    /// Tool strip gradient stops, here and in ToolStripGradientMiddle below, all return the
    /// background color, giving the strip a flat fill.
    /// </summary>
    public override Color ToolStripGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color ToolStripGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    /// <summary>
    /// A checked button is filled like the resting background, so only its highlight border marks
    /// it as checked.
    /// </summary>
    public override Color ButtonCheckedGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color ButtonCheckedGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ButtonCheckedGradientMiddle {
        get {
            return BackgroundColor;
        }
    }

    public override Color ButtonCheckedHighlight {
        get {
            return BackgroundColor;
        }
    }

    /// <summary>
    /// Borders of checked, pressed and selected buttons all use BorderColor, so outlines look the
    /// same in every button state.
    /// </summary>
    public override Color ButtonCheckedHighlightBorder {
        get {
            return BorderColor;
        }
    }

    public override Color ButtonPressedBorder {
        get {
            return BorderColor;
        }
    }

    public override Color ButtonPressedGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color ButtonPressedGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ButtonPressedGradientMiddle {
        get {
            return BackgroundColor;
        }
    }

    public override Color ButtonPressedHighlight {
        get {
            return BackgroundColor;
        }
    }

    public override Color ButtonPressedHighlightBorder {
        get {
            return BorderColor;
        }
    }

    public override Color ButtonSelectedBorder {
        get {
            return BorderColor;
        }
    }

    /// <summary>
    /// Hover and selection is the only state with its own fill. All three gradient stops and the
    /// highlight use SelectedColor, so a hovered button shows a flat tint.
    /// </summary>
    public override Color ButtonSelectedGradientBegin {
        get {
            return SelectedColor;
        }
    }

    public override Color ButtonSelectedGradientEnd {
        get {
            return SelectedColor;
        }
    }

    public override Color ButtonSelectedGradientMiddle {
        get {
            return SelectedColor;
        }
    }

    public override Color ButtonSelectedHighlight {
        get {
            return SelectedColor;
        }
    }

    public override Color ButtonSelectedHighlightBorder {
        get {
            return BorderColor;
        }
    }

    /// <summary>
    /// Check mark backgrounds stay plain for normal and pressed states and tint only when selected.
    /// </summary>
    public override Color CheckBackground {
        get {
            return BackgroundColor;
        }
    }

    public override Color CheckPressedBackground {
        get {
            return BackgroundColor;
        }
    }

    public override Color CheckSelectedBackground {
        get {
            return SelectedColor;
        }
    }

    /// <summary>
    /// Both grip colors equal the background, so the move grip draws in the same color as the strip
    /// around it.
    /// </summary>
    public override Color GripDark {
        get {
            return BackgroundColor;
        }
    }

    public override Color GripLight {
        get {
            return BackgroundColor;
        }
    }

    /// <summary>
    /// Menu and menu item outlines share BorderColor with the buttons.
    /// </summary>
    public override Color MenuBorder {
        get {
            return BorderColor;
        }
    }

    public override Color MenuItemBorder {
        get {
            return BorderColor;
        }
    }

    public override Color MenuItemPressedGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color MenuItemPressedGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color MenuItemPressedGradientMiddle {
        get {
            return BackgroundColor;
        }
    }

    /// <summary>
    /// Hovered menu items use the same flat tint as hovered buttons, while pressed menu items fall
    /// back to the background.
    /// </summary>
    public override Color MenuItemSelected {
        get {
            return SelectedColor;
        }
    }

    public override Color MenuItemSelectedGradientBegin {
        get {
            return SelectedColor;
        }
    }

    public override Color MenuItemSelectedGradientEnd {
        get {
            return SelectedColor;
        }
    }

    public override Color MenuStripGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color MenuStripGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ToolStripPanelGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color ToolStripPanelGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ToolStripContentPanelGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color ToolStripContentPanelGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ToolStripGradientMiddle {
        get {
            return BackgroundColor;
        }
    }

    /// <summary>
    /// Image margins, revealed or not, paint in the background color, so no separate icon column
    /// shows.
    /// </summary>
    public override Color ImageMarginGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color ImageMarginGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ImageMarginGradientMiddle {
        get {
            return BackgroundColor;
        }
    }

    public override Color ImageMarginRevealedGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color ImageMarginRevealedGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ImageMarginRevealedGradientMiddle {
        get {
            return BackgroundColor;
        }
    }

    public override Color OverflowButtonGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color OverflowButtonGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color OverflowButtonGradientMiddle {
        get {
            return BackgroundColor;
        }
    }

    public override Color RaftingContainerGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color RaftingContainerGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    /// <summary>
    /// The dark separator line uses the border color and the light line matches the background, so
    /// a separator appears as one thin border-colored line.
    /// </summary>
    public override Color SeparatorDark {
        get {
            return BorderColor;
        }
    }

    public override Color SeparatorLight {
        get {
            return BackgroundColor;
        }
    }

    public override Color StatusStripGradientBegin {
        get {
            return BackgroundColor;
        }
    }

    public override Color StatusStripGradientEnd {
        get {
            return BackgroundColor;
        }
    }

    public override Color ToolStripBorder {
        get {
            return BorderColor;
        }
    }

    /// <summary>
    /// Drop-down menus share the plain background of the strips.
    /// </summary>
    public override Color ToolStripDropDownBackground {
        get {
            return BackgroundColor;
        }
    }

    /// <summary>
    /// The three colors every property above returns, as RGB values: 207,219,228 for borders,
    /// 255,255,255 for backgrounds and 216,237,253 for selection.
    /// </summary>
    private static readonly Color BorderColor = Color.FromArgb(207, 219, 228);

    private static readonly Color BackgroundColor = Color.FromArgb(255, 255, 255);

    private static readonly Color SelectedColor = Color.FromArgb(216, 237, 253);

    public LightBlueColorTable() {
    }
}
