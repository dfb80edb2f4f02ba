/*
 * Holds the colors, line widths, tolerances and segment counts used for display, and saves and
 * restores them through .NET custom serialization. A new instance takes its values from the field
 * initializers. The formatter writes an instance by calling GetObjectData and rebuilds it through
 * the SerializationInfo constructor, which reads each value back under the key it was written
 * with. The two methods must stay in step: every field written needs a read with the same key and
 * the same type, or the restored field ends up with whatever GetValueOrDefault yields.
 */
using System;
using System.Runtime.Serialization;
using System.Drawing;

namespace RhinoTrim.UI
{
    /// <summary>
    /// [Serializable] marks the type for the formatter. Implementing ISerializable makes the
    /// formatter call GetObjectData and the special constructor instead of copying fields itself,
    /// so only the fields named there are stored.
    /// </summary>
    [Serializable]
    class DisplaySettings : ISerializable
    {
        /// <summary>
        /// Leaves every field at its initializer value, so a fresh object gets the built-in palette
        /// and whatever DefaultWidth, DefaultTolerance and DefaultSegments hold at the moment it is
        /// constructed.
        /// </summary>
        internal DisplaySettings() { }

        /// <summary>
        /// The formatter calls this on deserialization and finds it by reflection, which is why it
        /// can stay non-public. Field initializers run before this body, so each assignment below
        /// replaces the built-in default with the stored or defaulted value.
        /// </summary>
        internal DisplaySettings(SerializationInfo info, StreamingContext context)
        {
            // Each key id here matches the one GetObjectData uses for the same field. Lookups go
            // by name, so the order of these lines does not matter, but a key changed on only one
            // side means the stored value is no longer read.
            RapidMoveColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57645));
            CutColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57638));
            PlungeColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57658));
            RetractColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57806));
            ArcColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57795));
            LeadInColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57809));
            LeadOutColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57835));
            ToolColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57854));
            StockColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57742));
            FixtureColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57758));
            HoldColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57773));
            ProbeColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(57790));
            OriginColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58959));
            // The type argument has to match the type that was written: widths and tolerances are
            // doubles and segment counts are ints, as in the field declarations.
            PrimaryWidth = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(58968));
            PrimaryTolerance = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(58982));
            PrimarySegments = DocumentResourceFiles.GetValueOrDefault<int>(info, StringTable.gyy(58994));
            PrimaryColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58907));
            SecondaryWidth = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(58921));
            SecondaryTolerance = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(58933));
            SecondarySegments = DocumentResourceFiles.GetValueOrDefault<int>(info, StringTable.gyy(59079));
            SecondaryColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(59118));
            TertiaryWidth = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(59130));
            TertiaryTolerance = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(59015));
            TertiarySegments = DocumentResourceFiles.GetValueOrDefault<int>(info, StringTable.gyy(59026));
            TertiaryColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(59066));
            QuaternaryWidth = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(59203));
            QuaternaryTolerance = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(59237));
            QuaternarySegments = DocumentResourceFiles.GetValueOrDefault<int>(info, StringTable.gyy(59149));
            QuaternaryColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(59154));
            QuinaryWidth = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(59199));
            QuinaryTolerance = DocumentResourceFiles.GetValueOrDefault<double>(info, StringTable.gyy(59330));
            QuinarySegments = DocumentResourceFiles.GetValueOrDefault<int>(info, StringTable.gyy(59371));
            QuinaryColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(59273));
            // Highlight stores only a segment count and a color; unlike the five numbered tiers it
            // has no width or tolerance.
            HighlightSegments = DocumentResourceFiles.GetValueOrDefault<int>(info, StringTable.gyy(59291));
            HighlightColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(59297));
            SelectionColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(59323));
            HoverColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58442));
            GuideColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58448));
            GridColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58468));
            MinorGridColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58495));
            BackgroundColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58483));
            TextColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58368));
            LabelColor = DocumentResourceFiles.GetValueOrDefault<Color>(info, StringTable.gyy(58391));
        }

        /// <summary>
        /// Shared starting values for the width, tolerance and segment fields of the five tiers and
        /// for the highlight segment count; for example, a new object has PrimaryWidth 1.0,
        /// PrimaryTolerance 0.1 and PrimarySegments 3. These fields are not readonly, so changing
        /// one affects only instances created afterwards, and existing objects keep the values they
        /// copied.
        /// </summary>
        static double DefaultWidth = 1.0, DefaultTolerance = 0.1;
        static int DefaultSegments = 3;

        /// <summary>
        /// Built-in colors for objects made with the parameterless constructor. Several entries
        /// share a color; PlungeColor, RetractColor and OriginColor are all blue.
        /// </summary>
        internal Color RapidMoveColor = Color.LightGreen;
        internal Color CutColor = Color.Cyan;
        internal Color PlungeColor = Color.Blue;
        internal Color RetractColor = Color.Blue;
        internal Color ArcColor = Color.Magenta;
        internal Color LeadInColor = Color.Orange;
        internal Color LeadOutColor = Color.Brown;
        internal Color ToolColor = Color.Red;
        internal Color StockColor = Color.DarkGreen;
        internal Color FixtureColor = Color.DarkRed;
        internal Color HoldColor = Color.Red;
        internal Color ProbeColor = Color.Green;
        internal Color OriginColor = Color.Blue;
        /// <summary>
        /// Each tier from Primary to Quinary has the same four settings: width, tolerance, segment
        /// count and color.
        /// </summary>
        internal double PrimaryWidth = DefaultWidth;
        internal double PrimaryTolerance = DefaultTolerance;
        internal int PrimarySegments = DefaultSegments;
        internal Color PrimaryColor = Color.Red;
        internal double SecondaryWidth = DefaultWidth;
        internal double SecondaryTolerance = DefaultTolerance;
        internal int SecondarySegments = DefaultSegments;
        internal Color SecondaryColor = Color.Black;
        internal double TertiaryWidth = DefaultWidth;
        internal double TertiaryTolerance = DefaultTolerance;
        internal int TertiarySegments = DefaultSegments;
        internal Color TertiaryColor = Color.White;
        internal double QuaternaryWidth = DefaultWidth;
        internal double QuaternaryTolerance = DefaultTolerance;
        internal int QuaternarySegments = DefaultSegments;
        internal Color QuaternaryColor = Color.White;
        internal double QuinaryWidth = DefaultWidth;
        internal double QuinaryTolerance = DefaultTolerance;
        internal int QuinarySegments = DefaultSegments;
        internal Color QuinaryColor = Color.White;
        internal int HighlightSegments = DefaultSegments;
        internal Color HighlightColor = Color.DarkRed;
        internal Color SelectionColor = Color.Red;
        internal Color HoverColor = Color.Magenta;
        internal Color GuideColor = Color.LightGoldenrodYellow;
        internal Color GridColor = Color.Gray;
        internal Color MinorGridColor = Color.DarkGray;
        internal Color BackgroundColor = Color.White;
        internal Color TextColor = Color.Red;
        internal Color LabelColor = Color.Red;

        /// <summary>
        /// Writes each field under its key. SerializationInfo.AddValue throws a
        /// SerializationException when a name is added twice, so every key string in this method
        /// must be distinct.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(StringTable.gyy(57645), RapidMoveColor);
            info.AddValue(StringTable.gyy(57638), CutColor);
            info.AddValue(StringTable.gyy(57658), PlungeColor);
            info.AddValue(StringTable.gyy(57806), RetractColor);
            info.AddValue(StringTable.gyy(57795), ArcColor);
            info.AddValue(StringTable.gyy(57809), LeadInColor);
            info.AddValue(StringTable.gyy(57835), LeadOutColor);
            info.AddValue(StringTable.gyy(57854), ToolColor);
            info.AddValue(StringTable.gyy(57742), StockColor);
            info.AddValue(StringTable.gyy(57758), FixtureColor);
            info.AddValue(StringTable.gyy(57773), HoldColor);
            info.AddValue(StringTable.gyy(57790), ProbeColor);
            info.AddValue(StringTable.gyy(58959), OriginColor);
            // Widths and tolerances are added as doubles and segment counts as ints, which are the
            // types the constructor asks for when it reads them back.
            info.AddValue(StringTable.gyy(58968), PrimaryWidth);
            info.AddValue(StringTable.gyy(58982), PrimaryTolerance);
            info.AddValue(StringTable.gyy(58994), PrimarySegments);
            info.AddValue(StringTable.gyy(58907), PrimaryColor);
            info.AddValue(StringTable.gyy(58921), SecondaryWidth);
            info.AddValue(StringTable.gyy(58933), SecondaryTolerance);
            info.AddValue(StringTable.gyy(59079), SecondarySegments);
            info.AddValue(StringTable.gyy(59118), SecondaryColor);
            info.AddValue(StringTable.gyy(59130), TertiaryWidth);
            info.AddValue(StringTable.gyy(59015), TertiaryTolerance);
            info.AddValue(StringTable.gyy(59026), TertiarySegments);
            info.AddValue(StringTable.gyy(59066), TertiaryColor);
            info.AddValue(StringTable.gyy(59203), QuaternaryWidth);
            info.AddValue(StringTable.gyy(59237), QuaternaryTolerance);
            info.AddValue(StringTable.gyy(59149), QuaternarySegments);
            info.AddValue(StringTable.gyy(59154), QuaternaryColor);
            info.AddValue(StringTable.gyy(59199), QuinaryWidth);
            info.AddValue(StringTable.gyy(59330), QuinaryTolerance);
            info.AddValue(StringTable.gyy(59371), QuinarySegments);
            info.AddValue(StringTable.gyy(59273), QuinaryColor);
            info.AddValue(StringTable.gyy(59291), HighlightSegments);
            info.AddValue(StringTable.gyy(59297), HighlightColor);
            info.AddValue(StringTable.gyy(59323), SelectionColor);
            info.AddValue(StringTable.gyy(58442), HoverColor);
            info.AddValue(StringTable.gyy(58448), GuideColor);
            info.AddValue(StringTable.gyy(58468), GridColor);
            info.AddValue(StringTable.gyy(58495), MinorGridColor);
            info.AddValue(StringTable.gyy(58483), BackgroundColor);
            info.AddValue(StringTable.gyy(58368), TextColor);
            info.AddValue(StringTable.gyy(58391), LabelColor);
        }
    }
}
