// Stand-in for the Svg2Xaml library (no package registry serves it). It reads the parts of an SVG
// document that simple icons use: path, rect, circle, ellipse, line, polygon and polyline, nested in
// g elements, with their fill, stroke, stroke-width and fill-rule given as attributes or in a style
// attribute. Transforms, gradients, text and CSS classes are not read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace Svg2Xaml
{
  public static class SvgReader
  {
    private static readonly Regex NumberPattern =
      new Regex(@"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?", RegexOptions.Compiled);

    /// <summary>
    /// Reads the SVG document in stream into a frozen DrawingImage. The image spans the document's
    /// viewBox (or its width and height) even where nothing is drawn, so an empty SVG still keeps
    /// its size.
    /// </summary>
    public static DrawingImage Load(Stream stream)
    {
      XElement root;
      // Many SVG files name the SVG DTD; it is not needed to read them and is not fetched.
      using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
        root = XDocument.Load(reader).Root;
      var drawing = new DrawingGroup();

      var viewBox = Numbers((string)root.Attribute("viewBox"));
      Rect bounds = Rect.Empty;
      if (viewBox.Count == 4)
        bounds = new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3]);
      else if (root.Attribute("width") != null && root.Attribute("height") != null)
        bounds = new Rect(0, 0, Length(root, "width"), Length(root, "height"));
      if (!bounds.IsEmpty)
        drawing.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(bounds)));

      AddChildren(drawing, root, Style.Initial.Apply(root));

      var image = new DrawingImage(drawing);
      image.Freeze();
      return image;
    }

    private static void AddChildren(DrawingGroup drawing, XElement parent, Style style)
    {
      foreach (var element in parent.Elements())
      {
        var own = style.Apply(element);
        if (element.Name.LocalName == "g")
        {
          AddChildren(drawing, element, own);
          continue;
        }
        var geometry = ReadGeometry(element, own);
        if (geometry != null)
          drawing.Children.Add(new GeometryDrawing(own.FillBrush(), own.StrokePen(), geometry));
      }
    }

    private static Geometry ReadGeometry(XElement element, Style style)
    {
      switch (element.Name.LocalName)
      {
        case "path":
          var data = (string)element.Attribute("d");
          if (string.IsNullOrWhiteSpace(data))
            return null;
          // SVG fills paths by the nonzero rule unless told otherwise; F1 selects it in WPF's path syntax.
          return Geometry.Parse((style.EvenOdd ? "F0 " : "F1 ") + data);
        case "rect":
          return new RectangleGeometry(
            new Rect(Length(element, "x"), Length(element, "y"), Length(element, "width"), Length(element, "height")),
            Length(element, "rx", Length(element, "ry")), Length(element, "ry", Length(element, "rx")));
        case "circle":
          var r = Length(element, "r");
          return new EllipseGeometry(new Point(Length(element, "cx"), Length(element, "cy")), r, r);
        case "ellipse":
          return new EllipseGeometry(new Point(Length(element, "cx"), Length(element, "cy")),
            Length(element, "rx"), Length(element, "ry"));
        case "line":
          return new LineGeometry(new Point(Length(element, "x1"), Length(element, "y1")),
            new Point(Length(element, "x2"), Length(element, "y2")));
        case "polygon":
        case "polyline":
          var points = Numbers((string)element.Attribute("points"));
          if (points.Count < 4)
            return null;
          var figure = new PathFigure { StartPoint = new Point(points[0], points[1]), IsClosed = element.Name.LocalName == "polygon" };
          for (var i = 2; i + 1 < points.Count; i += 2)
            figure.Segments.Add(new LineSegment(new Point(points[i], points[i + 1]), true));
          return new PathGeometry(new[] { figure }, style.EvenOdd ? FillRule.EvenOdd : FillRule.Nonzero, null);
        default:
          return null;
      }
    }

    private static double Length(XElement element, string name, double fallback = 0)
    {
      var numbers = Numbers((string)element.Attribute(name));
      return numbers.Count > 0 ? numbers[0] : fallback;
    }

    private static List<double> Numbers(string text)
    {
      if (text == null)
        return new List<double>();
      return NumberPattern.Matches(text).Cast<Match>()
        .Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToList();
    }

    /// <summary>
    /// The painting properties in force for an element: its own values over those of its parents.
    /// </summary>
    private sealed class Style
    {
      public static readonly Style Initial = new Style { Fill = "black", Stroke = "none", StrokeWidth = 1 };

      public string Fill;
      public string Stroke;
      public double StrokeWidth;
      public bool EvenOdd;

      public Style Apply(XElement element)
      {
        var properties = new Dictionary<string, string>();
        foreach (var name in new[] { "fill", "stroke", "stroke-width", "fill-rule" })
          if (element.Attribute(name) != null)
            properties[name] = (string)element.Attribute(name);
        // Declarations in the style attribute take precedence over the presentation attributes.
        foreach (var declaration in ((string)element.Attribute("style") ?? "").Split(';'))
        {
          var parts = declaration.Split(':');
          if (parts.Length == 2)
            properties[parts[0].Trim()] = parts[1].Trim();
        }

        var style = (Style)MemberwiseClone();
        if (properties.TryGetValue("fill", out var fill))
          style.Fill = fill;
        if (properties.TryGetValue("stroke", out var stroke))
          style.Stroke = stroke;
        if (properties.TryGetValue("stroke-width", out var width) && Numbers(width).Count > 0)
          style.StrokeWidth = Numbers(width)[0];
        if (properties.TryGetValue("fill-rule", out var rule))
          style.EvenOdd = rule == "evenodd";
        return style;
      }

      public Brush FillBrush() => ToBrush(Fill);

      public Pen StrokePen()
      {
        var brush = ToBrush(Stroke);
        return brush == null || StrokeWidth <= 0 ? null : new Pen(brush, StrokeWidth);
      }

      /// <summary>
      /// Reads "none", rgb(r, g, b) and every form WPF's colour converter knows (#rgb, #rrggbb,
      /// named colours). Anything else paints nothing.
      /// </summary>
      private static Brush ToBrush(string value)
      {
        if (string.IsNullOrWhiteSpace(value) || value == "none")
          return null;
        if (value.StartsWith("rgb(", StringComparison.OrdinalIgnoreCase))
        {
          var rgb = Numbers(value);
          if (rgb.Count < 3)
            return null;
          if (value.Contains("%"))
            rgb = rgb.Select(c => c * 2.55).ToList();
          return new SolidColorBrush(Color.FromRgb(Channel(rgb[0]), Channel(rgb[1]), Channel(rgb[2])));
        }
        try
        {
          return new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
        }
        catch (Exception e) when (e is FormatException || e is NotSupportedException)
        {
          return null;
        }
      }

      private static byte Channel(double value) => (byte)Math.Max(0, Math.Min(255, Math.Round(value)));
    }
  }
}
