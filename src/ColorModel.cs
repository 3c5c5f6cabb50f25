/*
 * Shared read-only colors for points, lines, line buttons, circles and filled blocks, so every
 * reader takes the same values from one place.
 */
using UnityEngine;

public class ColorModel  {
	/// <summary>
	/// Color takes components from 0 to 1, so 8-bit values are divided by 255; for example, 235/255
	/// gives about 0.92.
	/// </summary>
	public readonly static Color CLEAR = new Color(0,0,0,0);
	public readonly static Color POINT_DEFAULT = new Color(1, 1, 1, 1);
	public readonly static Color POINT_ACTIVE = new Color(0, 235.0f / 255.0f, 1, 1);
	public readonly static Color LINE_DEFAULT = new Color(1, 1, 1, 80.0f / 255.0f);
    public readonly static Color LINE_ACTIVE = new Color(1, 1, 1, 180.0f/255.0f);
    /// <summary>
    /// The three-argument constructor sets alpha to 1.
    /// </summary>
    public readonly static Color LINE_BTN_DEFAULT = new Color(220 / 255f, 150 / 255f, 1);
    public readonly static Color LINE_BTN_CHOOSE = new Color(1, 1, 1);
    public readonly static Color LINE_BTN_CLICK = new Color(225 / 255f, 225 / 255f, 225 / 255f, 163 / 255f);
    /// <summary>
    /// Color32 takes bytes and converts implicitly to Color, so an alpha of 120 becomes about 0.47.
    /// </summary>
    public readonly static Color CIRCLE_DEFAULT = new Color32(251, 243, 209, 120);
    public readonly static Color CIRCLE_ACTIVE = new Color32(236, 192, 5, 180);

    public readonly static Color GRAPH_BLOCK1 = new Color32(53, 133, 204, 45);
    public readonly static Color GRAPH_BLOCK2 = new Color32(221, 170, 51, 45);

    public readonly static Color DIAGONALANGLE_BLOCK1 = new Color(132 / 255f, 64 / 255f, 13 / 255f, 0.5f);
    /// <summary>
    /// readonly fixes only the array reference; its three elements can still be overwritten by any
    /// caller.
    /// </summary>
    public readonly static Color[] DIAGONALANGLE_BLOCK = { new Color(1f, 0.92f, 0.012f, 0.3f),
                                                           new Color(32 / 255f, 145 / 255f, 1 / 255f, 0.5f),
                                                           new Color(12 / 255f, 112 / 255f, 58 / 255f, 0.5f) };
}
