/*
 * Builds and holds a palette of 124 named display colors. Each color is paired with a hex string
 * and an XML element name, so one set can be edited while the starting values stay available. Both
 * constructors call CreateDefaults twice: Colors gets a working list and defaultColors gets a
 * separate copy built from the same table. The ColorIndex enum mirrors the table's order, so an
 * enum value cast to int is a list position, which GetDefaultAt relies on. GetXMLElementNameAt
 * reads element names from the default copy, while GetHexFromXML searches the working list by
 * element name and returns the stored hex text.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace CNC12ColorPicker
{
	/// <summary>
	/// Keeps one palette as two lists: a working list that callers may edit through Colors, and a
	/// private default list that no method in this class changes after construction. DisplayName is
	/// free text with no link to either list.
	/// </summary>
	public class CustomColorList
	{
		/// <summary>
		/// Has one member per palette entry, in exactly the order CreateDefaults adds them. The
		/// ordinal of each member therefore equals the IndexNumber and list position of its entry,
		/// from Warning_Speed_Color at 0 to Catch_All_Color at 123. Inserting, removing or
		/// reordering a member without making the same change in CreateDefaults makes GetDefaultAt
		/// return the wrong color or throw.
		/// </summary>
		public enum ColorIndex
		{
			/// <summary>
			/// Ordinal 0. No member carries an explicit number, so members take consecutive
			/// implicit values and the order of these lines alone fixes each index.
			/// </summary>
			Warning_Speed_Color,
			G_Code_Background_Color,
			DRO_Color,
			Mini_DRO_Color,
			Informational_Text_Header_Color,
			Informational_Text_Color,
			Secondary_Informational_Text_Color,
			Info_Warning_Text_Color,
			Info_Warning_Highlight_Color,
			Info_Favorable_Highlight_Color,
			Background_Color,
			Menu_Uneditable_Color,
			Edit_Color,
			Edit_Background_Color,
			Event_Highlight_Back_Color,
			Event_Highlight_Text_Color,
			Tool_Text_Color,
			Tool_Background_Color,
			Tool_Unused_Text_Color,
			Tool_Unused_Background_Color,
			Menu_Item_Indication_Color,
			Menu_Item_Indication_Background_Color,
			Picture_Color,
			Picture_Warning_Text_Color,
			Picture_Background_Color,
			Graph_Rapid_Color,
			Graph_Feed_Color,
			Graph_Outline_Color,
			Graph_Search_Color,
			Graph_Background_Color,
			Graph_Indicator_Color,
			RTG_Tool_Color,
			RTG_Tool_Outline_Color,
			Plasma_Pickup_Point_Color,
			Plasma_Jog_Off_Point_Color,
			Plasma_Interrupt_Point_Color,
			Message_Text_Color,
			Message_Background_Color,
			Pan_Crosshair_Color,
			Origin_Crosshair_Color,
			Travel_Limits_Color,
			BP_Tool_Color,
			Work_Envelope_Color,
			Radial_Sector_Foreground_Color,
			Radial_Sector_Background_Color,
			Radial_Sector_Fill_Color,
			Radial_Sector_Dash_Color,
			Radial_Sector_Probe_Color,
			Status_Background_Color,
			Status_Font_Color,
			Status_Outline_Color,
			Load_Meter_OK_Color,
			Load_Meter_Warning_Color,
			Load_Meter_Background_Color,
			Load_Meter_Outline_Color,
			Load_Meter_Stop_Color,
			Math_Help_Background_Color,
			Math_Help_Foreground_Color,
			Math_Help_Deemphasis_Color,
			Math_Help_Label_Color,
			Math_Help_Solution_Color,
			Math_Help_Point_Color,
			Math_Help_Calc_Background_Color,
			Math_Help_Calc_Window_Color,
			Math_Help_Calc_Outline_Color,
			Math_Help_Calc_Key_Outline_Color,
			Math_Help_Calc_Key_Background_Color,
			Math_Help_Calc_Key_Foreground_Color,
			F_Key_Text_Color,
			F_Key_Subtext_Color,
			F_Key_Background_Color,
			F_Key_Outline_Color,
			VCP_Background_Color,
			DXF_Unselected_Color,
			DXF_Selected_Color,
			DXF_Highlight_Color,
			DXF_Zero_Ref_Color,
			Keyboard_Jogging_Active_Color,
			Hyperlink_Visited_Color,
			Hyperlink_Not_Visited_Color,
			Hyperlink_Hover_Color,
			Rapid_Feed_Linked_Highlight_Color,
			Toggle_Text_Color,
			Toggle_On_Background_Color,
			Toggle_Off_Background_Color,
			/// <summary>
			/// From here the members alternate background then font for each message range. For
			/// example Background_100s_Color is 85 and Font_100s_Color is 86, matching the pairs
			/// added in the second block of CreateDefaults.
			/// </summary>
			Background_100s_Color,
			Font_100s_Color,
			Background_200s_Color,
			Font_200s_Color,
			Background_300s_Color,
			Font_300s_Color,
			Background_400s_Color,
			Font_400s_Color,
			Background_500s_Color,
			Font_500s_Color,
			Background_600s_Color,
			Font_600s_Color,
			Background_700s_Color,
			Font_700s_Color,
			Background_800s_Color,
			Font_800s_Color,
			Background_900s_Color,
			Font_900s_Color,
			Background_1000s_Color,
			Font_1000s_Color,
			Background_1100s_Color,
			Font_1100s_Color,
			/// <summary>
			/// The ranges jump from the 1100s to the 2000s, but the ordinals still count up by one.
			/// Background_2000s_Color is 107, the position its entry takes in CreateDefaults.
			/// </summary>
			Background_2000s_Color,
			Font_2000s_Color,
			Background_3000s_Color,
			Font_3000s_Color,
			Background_4000s_Color,
			Font_4000s_Color,
			Background_5000s_Color,
			Font_5000s_Color,
			Background_6000s_Color,
			Font_6000s_Color,
			Background_7000s_Color,
			Font_7000s_Color,
			Background_8000s_Color,
			Font_8000s_Color,
			Background_9000s_Color,
			Font_9000s_Color,
			/// <summary>
			/// Last member, ordinal 123, so the enum has 124 members and the default table has 124
			/// entries. Casting an int outside 0 to 123 to ColorIndex compiles, but it fails once
			/// used as a list index.
			/// </summary>
			Catch_All_Color
		}

		/// <summary>
		/// Label for this palette. It starts as an empty string, so it is not null unless a caller
		/// assigns null; the parameterless constructor leaves it empty.
		/// </summary>
		public string DisplayName { get; set; } = string.Empty;

		/// <summary>
		/// The working palette that edits go into. The private setter fixes the list reference
		/// after construction, but the list and its CustomColor items can still be changed by any
		/// caller holding this property.
		/// </summary>
		public List<CustomColor> Colors { get; private set; }

		/// <summary>
		/// A second copy of the default table, built by its own CreateDefaults call, so it shares
		/// no CustomColor or brush objects with Colors. Edits made through Colors therefore never
		/// reach it. GetXMLElementNameAt reads element names from here.
		/// </summary>
		private readonly List<CustomColor> defaultColors;

		/// <summary>
		/// Builds a palette with an empty DisplayName and two separate default tables.
		/// </summary>
		public CustomColorList()
		{
			// CreateDefaults creates fresh objects on every call. Calling it once per list, rather
			// than assigning one list to both fields, keeps the working and default palettes
			// independent.
			Colors = CreateDefaults();
			// Built separately from Colors. If it were assigned from Colors, renaming an element
			// in the working list would also change what GetXMLElementNameAt returns.
			defaultColors = CreateDefaults();
		}

		/// <summary>
		/// Same as the parameterless constructor, but it also stores the given label. The
		/// displayName argument is stored as passed, including null or empty.
		/// </summary>
		public CustomColorList(string displayName)
		{
			// Set before the lists are built. The order does not matter, because CreateDefaults
			// does not read DisplayName.
			DisplayName = displayName;
			Colors = CreateDefaults();
			defaultColors = CreateDefaults();
		}

		/// <summary>
		/// Builds a new list of 124 CustomColor entries, one per ColorIndex member, in ordinal
		/// order. Each entry holds a display name, a SolidColorBrush parsed from '#' plus its hex
		/// string, the same hex without '#', an XML element name, and an IndexNumber equal to its
		/// position. Every call allocates new entries and brushes, and the constructors and
		/// GetDefaultAt depend on that to avoid sharing state. To add a color, append an entry with
		/// the next IndexNumber and add a matching ColorIndex member at the same position.
		/// </summary>
		private List<CustomColor> CreateDefaults()
		{
			// Filled by Add calls in order, so each entry's list index is the number of entries
			// added before it. The IndexNumber values and trailing comments only record that
			// position; nothing reads IndexNumber to place an entry.
			List<CustomColor> colorList = new List<CustomColor>();

			// ColorConverter.ConvertFromString returns object, hence the cast to Color. For
			// example, '#e67300' parses as an opaque color with red 0xe6 (230), green 0x73 (115)
			// and blue 0; alpha is 255 because the six digit form carries none. HexCode keeps the
			// same six digits without '#', so the brush and the string agree only while both are
			// set together.
			colorList.Add(new CustomColor { Name = "Warning Speed Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e67300")), HexCode = "e67300", XmlElementName = "warnSpeedColor", IndexNumber = 0 }); //0
			colorList.Add(new CustomColor { Name = "G-Code Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007600")), HexCode = "007600", XmlElementName = "gcodeBackground", IndexNumber = 1 }); //1
			colorList.Add(new CustomColor { Name = "DRO Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "DROColor", IndexNumber = 2 }); //2
			colorList.Add(new CustomColor { Name = "Mini DRO Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "miniDROColor", IndexNumber = 3 }); //3
			colorList.Add(new CustomColor { Name = "Informational Text Header Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "infoTextHeaderColor", IndexNumber = 4 }); //4
			colorList.Add(new CustomColor { Name = "Informational Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "infoTextColor", IndexNumber = 5 }); //5
			colorList.Add(new CustomColor { Name = "Secondary Informational Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "secondInfoTextColor", IndexNumber = 6 }); //6
			colorList.Add(new CustomColor { Name = "Info Warning Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "infoWarningTextColor", IndexNumber = 7 }); //7
			colorList.Add(new CustomColor { Name = "Info Warning Highlight Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff0000")), HexCode = "ff0000", XmlElementName = "infoWarningHighlightColor", IndexNumber = 8 }); //8
			colorList.Add(new CustomColor { Name = "Info Favorable Highlight Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00ff00")), HexCode = "00ff00", XmlElementName = "infoFavorableHighlightColor", IndexNumber = 9 }); //9
			// Several entries share a hex value, here 000080. Each still gets its own brush
			// object, so changing one entry's Color leaves other entries with the same default
			// untouched.
			colorList.Add(new CustomColor { Name = "Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "backgroundColor", IndexNumber = 10 }); //10
			colorList.Add(new CustomColor { Name = "Menu Uneditable Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7f7f7f")), HexCode = "7f7f7f", XmlElementName = "menuUneditableColor", IndexNumber = 11 }); //11
			colorList.Add(new CustomColor { Name = "Edit Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "editColor", IndexNumber = 12 }); //12
			colorList.Add(new CustomColor { Name = "Edit Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "editBackgroundColor", IndexNumber = 13 }); //13
			// Some defaults are near-black rather than pure black. For example, 0f0f0f gives red,
			// green and blue of 15 each out of 255.
			colorList.Add(new CustomColor { Name = "Event Highlight Back Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f0f")), HexCode = "0f0f0f", XmlElementName = "eventHighlightBackColor", IndexNumber = 14 }); //14
			colorList.Add(new CustomColor { Name = "Event Highlight Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "eventHighlightTextColor", IndexNumber = 15 }); //15
			colorList.Add(new CustomColor { Name = "Tool Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "toolTextColor", IndexNumber = 16 }); //16
			colorList.Add(new CustomColor { Name = "Tool Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00")), HexCode = "ffff00", XmlElementName = "toolBackgroundColor", IndexNumber = 17 }); //17
			colorList.Add(new CustomColor { Name = "Tool Unused Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080")), HexCode = "808080", XmlElementName = "toolUnusedTextColor", IndexNumber = 18 }); //18
			colorList.Add(new CustomColor { Name = "Tool Unused Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "toolUnusedBackgroundColor", IndexNumber = 19 }); //19
			colorList.Add(new CustomColor { Name = "Menu Item Indication Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "menuItemIndicationColor", IndexNumber = 20 }); //20
			colorList.Add(new CustomColor { Name = "Menu Item Indication Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00ff00")), HexCode = "00ff00", XmlElementName = "menuItemIndicationBackgroundColor", IndexNumber = 21 }); //21
			colorList.Add(new CustomColor { Name = "Picture Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "pictureColor", IndexNumber = 22 }); //22
			colorList.Add(new CustomColor { Name = "Picture Warning Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff0000")), HexCode = "ff0000", XmlElementName = "pictureWarningTextColor", IndexNumber = 23 }); //23
			colorList.Add(new CustomColor { Name = "Picture Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "pictureBackgroundColor", IndexNumber = 24 }); //24
			colorList.Add(new CustomColor { Name = "Graph Rapid Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff0000")), HexCode = "ff0000", XmlElementName = "graphRapidColor", IndexNumber = 25 }); //25
			colorList.Add(new CustomColor { Name = "Graph Feed Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "graphFeedColor", IndexNumber = 26 }); //26
			colorList.Add(new CustomColor { Name = "Graph Outline Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7f7f7f")), HexCode = "7f7f7f", XmlElementName = "graphOutlineColor", IndexNumber = 27 }); //27
			colorList.Add(new CustomColor { Name = "Graph Search Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2bc8c8")), HexCode = "2bc8c8", XmlElementName = "graphSearchColor", IndexNumber = 28 }); //28
			colorList.Add(new CustomColor { Name = "Graph Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "graphBackgroundColor", IndexNumber = 29 }); //29
			colorList.Add(new CustomColor { Name = "Graph Indicator Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "graphIndicatorColor", IndexNumber = 30 }); //30
			colorList.Add(new CustomColor { Name = "RTG Tool Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "rtgToolColor", IndexNumber = 31 }); //31
			colorList.Add(new CustomColor { Name = "RTG Tool Outline Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7f7f7f")), HexCode = "7f7f7f", XmlElementName = "rtgToolOutlineColor", IndexNumber = 32 }); //32
			// Display names need not follow the enum member's wording; here the plasma qualifier
			// moves to the end. Lookups in this class go by position or XmlElementName, never by
			// Name, so display text can change freely.
			colorList.Add(new CustomColor { Name = "Pickup Point Color (Plasma)", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1cc5f9")), HexCode = "1cc5f9", XmlElementName = "plasmaPickupPointColor", IndexNumber = 33 }); //33
			colorList.Add(new CustomColor { Name = "Jog Off Point Color (Plasma)", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fc0000")), HexCode = "fc0000", XmlElementName = "plasmaJogOffPointColor", IndexNumber = 34 }); //34
			colorList.Add(new CustomColor { Name = "Interrupt Point Color (Plasma)", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff12ea")), HexCode = "ff12ea", XmlElementName = "plasmaInterruptPointColor", IndexNumber = 35 }); //35
			colorList.Add(new CustomColor { Name = "Message Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "messageTextColor", IndexNumber = 36 }); //36
			colorList.Add(new CustomColor { Name = "Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f0f")), HexCode = "0f0f0f", XmlElementName = "messageBackgroundColor", IndexNumber = 37 }); //37
			colorList.Add(new CustomColor { Name = "Pan Crosshair Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "panCrosshairColor", IndexNumber = 38 }); //38
			colorList.Add(new CustomColor { Name = "Origin Crosshair Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "originCrosshairColor", IndexNumber = 39 }); //39
			colorList.Add(new CustomColor { Name = "Travel Limits Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff00ff")), HexCode = "ff00ff", XmlElementName = "travelLimitsColor", IndexNumber = 40 }); //40
			// The display name spells out the abbreviation that the enum member and the element
			// name use. GetHexFromXML matches only on the element name, bpToolColor.
			colorList.Add(new CustomColor { Name = "Backplot Tool Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e67300")), HexCode = "e67300", XmlElementName = "bpToolColor", IndexNumber = 41 }); //41
			colorList.Add(new CustomColor { Name = "Work Envelope Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00")), HexCode = "ffff00", XmlElementName = "workEnvelopeColor", IndexNumber = 42 }); //42
			colorList.Add(new CustomColor { Name = "Radial Sector Foreground Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "radialSectorFGColor", IndexNumber = 43 }); //43
			colorList.Add(new CustomColor { Name = "Radial Sector Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "radialSectorBGColor", IndexNumber = 44 }); //44
			colorList.Add(new CustomColor { Name = "Radial Sector Fill Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7f7f7f")), HexCode = "7f7f7f", XmlElementName = "radialSectorFillColor", IndexNumber = 45 }); //45
			colorList.Add(new CustomColor { Name = "Radial Sector Dash Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d00000")), HexCode = "d00000", XmlElementName = "radialSectorDashColor", IndexNumber = 46 }); //46
			colorList.Add(new CustomColor { Name = "Radial Sector Probe Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dd00ff")), HexCode = "dd00ff", XmlElementName = "radialSectorProbeColor", IndexNumber = 47 }); //47
			colorList.Add(new CustomColor { Name = "Status Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "statusBGNDColor", IndexNumber = 48 }); //48
			colorList.Add(new CustomColor { Name = "Status Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "statusFontColor", IndexNumber = 49 }); //49
			colorList.Add(new CustomColor { Name = "Status Outline Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "statusOutlineColor", IndexNumber = 50 }); //50
			colorList.Add(new CustomColor { Name = "Load Meter OK Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00ff00")), HexCode = "00ff00", XmlElementName = "loadMeterOKColor", IndexNumber = 51 }); //51
			colorList.Add(new CustomColor { Name = "Load Meter Warning Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "loadMeterWarnColor", IndexNumber = 52 }); //52
			colorList.Add(new CustomColor { Name = "Load Meter Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "loadMeterBackgroundColor", IndexNumber = 53 }); //53
			colorList.Add(new CustomColor { Name = "Load Meter Outline Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "loadMeterOutlineColor", IndexNumber = 54 }); //54
			colorList.Add(new CustomColor { Name = "Load Meter Stop Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff0000")), HexCode = "ff0000", XmlElementName = "loadMeterStopColor", IndexNumber = 55 }); //55
			colorList.Add(new CustomColor { Name = "Math Help Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "mathHelpBackgroundColor", IndexNumber = 56 }); //56
			colorList.Add(new CustomColor { Name = "Math Help Foreground Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "mathHelpForegroundColor", IndexNumber = 57 }); //57
			colorList.Add(new CustomColor { Name = "Math Help Deemphasis Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7f7f7f")), HexCode = "7f7f7f", XmlElementName = "mathHelpDeemphasisColor", IndexNumber = 58 }); //58
			colorList.Add(new CustomColor { Name = "Math Help Label Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "mathHelpLabelColor", IndexNumber = 59 }); //59
			colorList.Add(new CustomColor { Name = "Math Help Solution Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007600")), HexCode = "007600", XmlElementName = "mathHelpSolutionColor", IndexNumber = 60 }); //60
			colorList.Add(new CustomColor { Name = "Math Help Point Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d00000")), HexCode = "d00000", XmlElementName = "mathHelpPointColor", IndexNumber = 61 }); //61
			colorList.Add(new CustomColor { Name = "Math Help Calc Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7f7f7f")), HexCode = "7f7f7f", XmlElementName = "mathHelpCalcBackgroundColor", IndexNumber = 62 }); //62
			colorList.Add(new CustomColor { Name = "Math Help Calc Window Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2bc8c8")), HexCode = "2bc8c8", XmlElementName = "mathHelpCalcWindowColor", IndexNumber = 63 }); //63
			colorList.Add(new CustomColor { Name = "Math Help Calc Outline Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f0f")), HexCode = "0f0f0f", XmlElementName = "mathHelpCalcOutlineColor", IndexNumber = 64 }); //64
			colorList.Add(new CustomColor { Name = "Math Help Calc Key Outline Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f0f")), HexCode = "0f0f0f", XmlElementName = "mathHelpCalcKeyOutlineColor", IndexNumber = 65 }); //65
			colorList.Add(new CustomColor { Name = "Math Help Calc Key Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "mathHelpCalcKeyBackgroundColor", IndexNumber = 66 }); //66
			colorList.Add(new CustomColor { Name = "Math Help Calc Key Foreground Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "mathHelpCalcKeyForegroundColor", IndexNumber = 67 }); //67
			// These four element names are all lower case, unlike the camel-case names around
			// them. GetHexFromXML compares with ordinal, case-sensitive equality, so a lookup must
			// use this exact casing.
			colorList.Add(new CustomColor { Name = "F-Key Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "fkeybuttontextcolor", IndexNumber = 68 }); //68
			colorList.Add(new CustomColor { Name = "F-Key Subtext Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "fkeybuttonsubtextcolor", IndexNumber = 69 }); //69
			colorList.Add(new CustomColor { Name = "F-Key Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "fkeybuttonbackgroundcolor", IndexNumber = 70 }); //70
			colorList.Add(new CustomColor { Name = "F-Key Outline Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "fkeybuttonoutlinecolor", IndexNumber = 71 }); //71
			// Hex strings in this table are written in lower case. ColorConverter accepts either
			// case after '#', but HexCode returns the text exactly as written here.
			colorList.Add(new CustomColor { Name = "VCP Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a6a5a5")), HexCode = "a6a5a5", XmlElementName = "vcpBackgroundColor", IndexNumber = 72 }); //72
			colorList.Add(new CustomColor { Name = "DXF Unselected Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7f7f7f")), HexCode = "7f7f7f", XmlElementName = "dxfUnselectedColor", IndexNumber = 73 }); //73
			colorList.Add(new CustomColor { Name = "DXF Selected Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d00000")), HexCode = "d00000", XmlElementName = "dxfSelectedColor", IndexNumber = 74 }); //74
			colorList.Add(new CustomColor { Name = "DXF Highlight Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff0000")), HexCode = "ff0000", XmlElementName = "dxfHighlightColor", IndexNumber = 75 }); //75
			colorList.Add(new CustomColor { Name = "DXF Zero Reference Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00ff00")), HexCode = "00ff00", XmlElementName = "dxfZeroRefColor", IndexNumber = 76 }); //76
			colorList.Add(new CustomColor { Name = "Keyboard Jogging Active Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007600")), HexCode = "007600", XmlElementName = "keyboardJoggingActiveColor", IndexNumber = 77 }); //77
			// Each hyperlink entry, like every other, sets Color and HexCode from the same
			// literal, so the two describe one value when the table is built.
			colorList.Add(new CustomColor { Name = "Hyperlink Visited Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#800080")), HexCode = "800080", XmlElementName = "hyperlinkVisitedColor", IndexNumber = 78 }); //78
			colorList.Add(new CustomColor { Name = "Hyperlink Not Visited Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0000ff")), HexCode = "0000ff", XmlElementName = "hyperlinkNotVisitedColor", IndexNumber = 79 }); //79
			colorList.Add(new CustomColor { Name = "Hyperlink Hover Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff0000")), HexCode = "ff0000", XmlElementName = "hyperlinkHoverColor", IndexNumber = 80 }); //80
			colorList.Add(new CustomColor { Name = "Rapid Feed Linked Highlight Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0b71aa")), HexCode = "0b71aa", XmlElementName = "rapidFeedLinkedHighlightColor", IndexNumber = 81 }); //81
			colorList.Add(new CustomColor { Name = "Toggle Text Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "toggleTextColor", IndexNumber = 82 }); //82
			colorList.Add(new CustomColor { Name = "Toggle On Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007600")), HexCode = "007600", XmlElementName = "toggleOnBackgroundColor", IndexNumber = 83 }); //83
			colorList.Add(new CustomColor { Name = "Toggle Off Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d00000")), HexCode = "d00000", XmlElementName = "toggleOffBackgroundColor", IndexNumber = 84 }); //84


			// Second block: a background entry then a font entry for each message range, at
			// IndexNumbers 85 through 122. This matches the alternating enum members.
			colorList.Add(new CustomColor { Name = "100s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background100sColor", IndexNumber = 85 }); //85
			colorList.Add(new CustomColor { Name = "100s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font100sColor", IndexNumber = 86 }); //86
			colorList.Add(new CustomColor { Name = "200s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background200sColor", IndexNumber = 87 }); //87
			colorList.Add(new CustomColor { Name = "200s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font200sColor", IndexNumber = 88 }); //88
			colorList.Add(new CustomColor { Name = "300s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background300sColor", IndexNumber = 89 }); //89
			colorList.Add(new CustomColor { Name = "300s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font300sColor", IndexNumber = 90 }); //90
			colorList.Add(new CustomColor { Name = "400s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background400sColor", IndexNumber = 91 }); //91
			colorList.Add(new CustomColor { Name = "400s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font400sColor", IndexNumber = 92 }); //92
			colorList.Add(new CustomColor { Name = "500s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background500sColor", IndexNumber = 93 }); //93
			colorList.Add(new CustomColor { Name = "500s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font500sColor", IndexNumber = 94 }); //94
			colorList.Add(new CustomColor { Name = "600s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background600sColor", IndexNumber = 95 }); //95
			colorList.Add(new CustomColor { Name = "600s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font600sColor", IndexNumber = 96 }); //96
			colorList.Add(new CustomColor { Name = "700s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background700sColor", IndexNumber = 97 }); //97
			colorList.Add(new CustomColor { Name = "700s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font700sColor", IndexNumber = 98 }); //98
			colorList.Add(new CustomColor { Name = "800s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background800sColor", IndexNumber = 99 }); //99
			colorList.Add(new CustomColor { Name = "800s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font800sColor", IndexNumber = 100 }); //100
			colorList.Add(new CustomColor { Name = "900s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background900sColor", IndexNumber = 101 }); //101
			colorList.Add(new CustomColor { Name = "900s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font900sColor", IndexNumber = 102 }); //102
			colorList.Add(new CustomColor { Name = "1000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background1000sColor", IndexNumber = 103 }); //103
			colorList.Add(new CustomColor { Name = "1000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font1000sColor", IndexNumber = 104 }); //104
			colorList.Add(new CustomColor { Name = "1100s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background1100sColor", IndexNumber = 105 }); //105
			colorList.Add(new CustomColor { Name = "1100s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font1100sColor", IndexNumber = 106 }); //106
			colorList.Add(new CustomColor { Name = "2000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background2000sColor", IndexNumber = 107 }); //107
			colorList.Add(new CustomColor { Name = "2000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font2000sColor", IndexNumber = 108 }); //108
			colorList.Add(new CustomColor { Name = "3000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background3000sColor", IndexNumber = 109 }); //109
			colorList.Add(new CustomColor { Name = "3000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font3000sColor", IndexNumber = 110 }); //110
			// Not every range uses the same pair. The 4000s default to a 007600 background with
			// ffffff text, while most other ranges use 000080 with fff700.
			colorList.Add(new CustomColor { Name = "4000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007600")), HexCode = "007600", XmlElementName = "background4000sColor", IndexNumber = 111 }); //111
			colorList.Add(new CustomColor { Name = "4000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "font4000sColor", IndexNumber = 112 }); //112
			colorList.Add(new CustomColor { Name = "5000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background5000sColor", IndexNumber = 113 }); //113
			colorList.Add(new CustomColor { Name = "5000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font5000sColor", IndexNumber = 114 }); //114
			colorList.Add(new CustomColor { Name = "6000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background6000sColor", IndexNumber = 115 }); //115
			colorList.Add(new CustomColor { Name = "6000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "font6000sColor", IndexNumber = 116 }); //116
			colorList.Add(new CustomColor { Name = "7000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080")), HexCode = "000080", XmlElementName = "background7000sColor", IndexNumber = 117 }); //117
			colorList.Add(new CustomColor { Name = "7000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "font7000sColor", IndexNumber = 118 }); //118
			// The 8000s and 9000s also have their own pairs: 8000s use 000000 text on fee000, and
			// 9000s use ffffff text on d00000.
			colorList.Add(new CustomColor { Name = "8000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fee000")), HexCode = "fee000", XmlElementName = "background8000sColor", IndexNumber = 119 }); //119
			colorList.Add(new CustomColor { Name = "8000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")), HexCode = "000000", XmlElementName = "font8000sColor", IndexNumber = 120 }); //120
			colorList.Add(new CustomColor { Name = "9000s Message Background Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d00000")), HexCode = "d00000", XmlElementName = "background9000sColor", IndexNumber = 121 }); //121
			colorList.Add(new CustomColor { Name = "9000s Message Font Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")), HexCode = "ffffff", XmlElementName = "font9000sColor", IndexNumber = 122 }); //122
			// Last entry, IndexNumber 123, matching Catch_All_Color, which leaves the list with a
			// Count of 124.
			colorList.Add(new CustomColor { Name = "Catch All Color", Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fff700")), HexCode = "fff700", XmlElementName = "catchAllColor", IndexNumber = 123 }); //123
			
			// The caller becomes the only holder of this list; CreateDefaults keeps no reference
			// to it.
			return colorList;
		}

		/// <summary>
		/// Returns the starting entry for index by building a whole new default table and taking
		/// the item at the enum's ordinal. For example, ColorIndex.DRO_Color is 2 and yields the
		/// 'DRO Color' entry with hex ffffff. The result is a fresh object unrelated to Colors or
		/// defaultColors, so callers can change it or copy its values into Colors without touching
		/// either list. Each call allocates all 124 entries and brushes to return one.
		/// </summary>
		public CustomColor GetDefaultAt(ColorIndex index)
		{
			// An enum value outside 0 to 123, which a cast can produce, makes the list indexer
			// throw ArgumentOutOfRangeException.
			return CreateDefaults()[(int)index];
		}

		/// <summary>
		/// Returns the XML element name stored at a position in the default list, so the result
		/// stays the starting name even if an entry in Colors was edited or replaced. Valid indexes
		/// are 0 to 123. Anything else, including a negative number, makes the list indexer throw
		/// ArgumentOutOfRangeException. It takes a plain int rather than ColorIndex, so it can be
		/// called with a loop counter.
		/// </summary>
		public string GetXMLElementNameAt(int index)
		{
			return defaultColors[index].XmlElementName;
		}

		/// <summary>
		/// Finds the working entry whose XmlElementName equals xmlNode and returns its HexCode as
		/// stored, without a leading '#' and without reading the brush. The search is a linear scan
		/// in list order, so if two entries share an element name, the first one wins. A name with
		/// no match, or with different casing, gives an empty string rather than an exception.
		/// </summary>
		public string GetHexFromXML(string xmlNode)
		{
			// Reads Colors, not defaultColors, so the result reflects edits made to the working
			// palette. With the starting values, 'DROColor' is found at position 2 and returns
			// 'ffffff'.
			for (int i = 0; i < Colors.Count; i++)
			{
				// String == is an ordinal, case-sensitive comparison, so 'droColor' would not
				// match 'DROColor'. A null xmlNode matches only an entry whose element name is
				// null, and the starting table has none.
				if(Colors[i].XmlElementName == xmlNode)
				{
					return Colors[i].HexCode;
				}
			}

			// Signals no match with an empty string instead of null or an exception. A caller
			// therefore cannot tell a missing name apart from a found entry whose HexCode is
			// empty.
			return "";
		}
	}

}
