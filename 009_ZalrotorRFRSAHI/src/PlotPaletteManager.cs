/*
 * Builds three fixed colour palettes once, in the static constructor, and stores them in a
 * dictionary keyed by colour scheme. GetPalette then only looks a palette up, so every caller
 * asking for the same scheme shares the same PlotPalette instance. Only the Classic, Light and
 * Dark schemes are registered.
 */
using System.Collections.Generic;
using Zalrotor.RF.Lancer;
using System.Drawing;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Provides access to the currently defined plot palettes.
	/// </summary>
	public static class PlotPaletteManager
	{
		/// <summary>
		/// Filled only by the static constructor and read only by GetPalette.
		/// </summary>
		static Dictionary<ColorSchemeSelection, PlotPalette> palettes;

		#region Implementation
		/// <summary>
		/// The runtime runs this once, before the first call to GetPalette, so the dictionary is
		/// complete before any lookup.
		/// </summary>
		static PlotPaletteManager()
		{
			palettes = new Dictionary<ColorSchemeSelection, PlotPalette>();
			PlotPalette colorScheme = new PlotPalette();
			colorScheme.Background = Color.FromArgb(5, 5, 54);		// Graticule background
			colorScheme.Foreground = Color.White;				// Data, markers, graticule border
			colorScheme.Graticule = Color.DimGray;				// Graticule X and Y lines
			colorScheme.Trace1 = Color.FromArgb(128, 255, 255);	// Trace 1;
			colorScheme.Trace2 = Color.FromArgb(255, 255, 128);	// Trace 2;
			colorScheme.Trace3 = Color.FromArgb(0, 255, 128);	// Trace 3;
			colorScheme.Trace4 = Color.FromArgb(62, 158, 255);	// Trace 4;
			colorScheme.Trace5 = Color.FromArgb(255, 128, 64);	// Trace 5;
			colorScheme.StatusText = Color.Yellow;				// Text in Status message readout
			// The first argument is alpha: 159 of 255 is about 62% opaque, so the plot shows
			// through the box behind the text.
			colorScheme.ShadedBackground = Color.FromArgb(159, 56, 56, 94);	// Background to text in box directly above graticule
			colorScheme.RefLevel = Color.LightGray;	// Reference level in eg. spectrum traces
			colorScheme.SearchArea = Color.Orange;
			colorScheme.SearchMatch = Color.Red;
			colorScheme.HorizontalSpan = Color.DodgerBlue;
			// The brush and the pen share one RGB value; the brush has alpha 127 (about half
			// transparent) for a fill, while the pen is fully opaque.
			colorScheme.TriggerBrush = Color.FromArgb(127, 158, 62, 255);
			colorScheme.TriggerPen = Color.FromArgb(158, 62, 255);
			colorScheme.ErsatzMarker = Color.Magenta;
			colorScheme.ConstellationSymbols = Color.Cyan;
			colorScheme.SpuriousRangeAbs = Color.LightGreen;
			colorScheme.SpuriousRangeRel = Color.PowderBlue;
			colorScheme.SpuriousHighlight = Color.Chartreuse;
			// Indexer assignment replaces any palette already stored under the same key instead of
			// throwing.
			palettes[ColorSchemeSelection.Classic] = colorScheme;

			PlotPalette color = new PlotPalette();
			color.Background = Color.White;
			color.Foreground = Color.Black;
			color.Graticule = Color.LightGray;
			color.Trace1 = Color.MediumBlue;
			color.Trace2 = Color.SaddleBrown;
			color.Trace3 = Color.ForestGreen;
			color.Trace4 = Color.DarkViolet;
			color.Trace5 = Color.MediumVioletRed;
			color.StatusText = Color.FromArgb(0, 82, 164);
			color.ShadedBackground = Color.FromArgb(191, 216, 216, 216);
			color.RefLevel = Color.DarkGray;
			color.SearchArea = Color.Gold;
			color.SearchMatch = Color.Red;
			color.HorizontalSpan = Color.DodgerBlue;
			// This overload keeps Teal's RGB and sets alpha to 95, about 37% opaque.
			color.TriggerBrush = Color.FromArgb(95, Color.Teal);
			color.TriggerPen = Color.Teal;
			color.ErsatzMarker = Color.Magenta;
			color.ConstellationSymbols = Color.Blue;
			color.SpuriousRangeAbs = Color.Green;
			color.SpuriousRangeRel = Color.Blue;
			color.SpuriousHighlight = Color.Chartreuse;
			palettes[ColorSchemeSelection.Light] = color;

			PlotPalette bw = new PlotPalette();
			bw.Background = Color.Black;
			bw.Foreground = Color.White;
			bw.Graticule = Color.DimGray;
			bw.Trace1 = Color.FromArgb(255, 255, 64);
			bw.Trace2 = Color.FromArgb(64, 255, 255);
			bw.Trace3 = Color.FromArgb(0, 255, 128);
			bw.Trace4 = Color.FromArgb(0, 128, 255);
			bw.Trace5 = Color.FromArgb(255, 128, 64);
			bw.StatusText = Color.Yellow;
			bw.ShadedBackground = Color.FromArgb(191, 95, 95, 95);
			bw.RefLevel = Color.LightGray;
			bw.SearchArea = Color.Orange;
			bw.SearchMatch = Color.Red;
			bw.HorizontalSpan = Color.DodgerBlue;
			bw.TriggerBrush = Color.FromArgb(159, Color.DarkCyan);
			bw.TriggerPen = Color.DarkCyan;
			bw.ErsatzMarker = Color.Magenta;
			bw.ConstellationSymbols = Color.Cyan;
			bw.SpuriousRangeAbs = Color.LightGreen;
			bw.SpuriousRangeRel = Color.PowderBlue;
			bw.SpuriousHighlight = Color.Chartreuse;
			palettes[ColorSchemeSelection.Dark] = bw;
		}

		/// <summary>
		/// Gets the palette used to colorize plots in the specified scheme.
		/// </summary>
		public static PlotPalette GetPalette(ColorSchemeSelection scheme)
		{
			// A scheme with no stored palette makes the dictionary indexer throw
			// KeyNotFoundException; no default palette is returned.
			return palettes[scheme];
		}
		#endregion
	}
}
