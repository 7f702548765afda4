/*
 * Holds a colour-ramp symbology for a map layer as a list of coloured categories, and turns it
 * into DotSpatial symbolizers and schemes. A subclass constructor picks the ramp by index and
 * fills the shared category list. CreateDefaultSymbolizer then gives each category a symbolizer
 * that suits the dataset, and the Create...Scheme methods copy the categories into a new scheme.
 * SaveAsString writes a header line plus one line per category, and LoadSymbologyFromString reads
 * that text back into the matching subclass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Data.Forms;
using DotSpatial.Symbology;


namespace RenteTix.DotSpatialX.Symbology
{
    internal abstract class EtSymbology
    {
        /// <summary>
        /// The one list that subclass constructors, the loader and every symbolizer and scheme
        /// method work on; Categories returns this same list, not a copy.
        /// </summary>
        private List<EtCategory> categories;


        public abstract SymbologyType Type { get; }

        public Color[] SelectedRamp { get; private set; }
        public Color[] ActualRamp { get; private set; }
        public int SelectedRampIndex { get; private set; }

        public int ClassCount { get; protected set; }

        public string Field { get; set; }

        public List<EtCategory> Categories { get { return categories; } }


        public EtSymbology(int rampIndex, int classes)
        {
            categories = new List<EtCategory>();

            SelectedRampIndex = rampIndex;
            ClassCount = classes;

            // rampIndex must index into ColorRamp.All; ActualRamp is derived from the chosen ramp
            // and the class count, and subclasses take category colours from it.
            SelectedRamp = ColorRamp.All[rampIndex];
            ActualRamp = ColorRamp.GetAdjustedRamp(SelectedRamp, classes);
        }

        public void CreateDefaultPointSymbolizers()
        {
            foreach (EtCategory cat in categories)
            {
                cat.Symbolizer = new PointSymbolizer(cat.Color, PointShape.Rectangle, 5);
            }
        }

        public void CreateDefaultLineSymbolizers()
        {
            foreach (EtCategory cat in categories)
            {
                cat.Symbolizer = new LineSymbolizer(cat.Color, 1);
            }
        }

        public void CreateDefaultPolygonSymbolizers()
        {
            foreach (EtCategory cat in categories)
            {
                // Fill is the category colour, the outline is that colour darkened by 0.1, and the
                // outline width is 0.5.
                cat.Symbolizer = new PolygonSymbolizer(cat.Color, cat.Color.Darker(0.1f), 0.5);
            }
        }

        public void CreateDefaultRasterSymbolizers()
        {
            foreach (EtCategory cat in categories)
            {
                // Raster categories get a polygon symbolizer with only a fill colour.
                cat.Symbolizer = new PolygonSymbolizer(cat.Color);
            }
        }

        public void CreateDefaultTinSymbolizers()
        {
            CreateDefaultPolygonSymbolizers();
        }

        public PointScheme CreatePointScheme()
        {
            var sch = new PointScheme();
            // Cleared first so the scheme holds only the categories added below, in list order.
            sch.ClearCategories();

            foreach (EtCategory cat in categories)
                sch.AddCategory(cat.CreatePointCategory());

            return sch;
        }

        public LineScheme CreateLineScheme()
        {
            var sch = new LineScheme();
            sch.ClearCategories();

            foreach (EtCategory cat in categories)
                sch.AddCategory(cat.CreateLineCategory());

            return sch;
        }

        public PolygonScheme CreatePolygonScheme()
        {
            var sch = new PolygonScheme();
            sch.ClearCategories();

            foreach (EtCategory cat in categories)
                sch.AddCategory(cat.CreatePolygonCategory());

            return sch;
        }


        private ColorCategory CreateColorCategory(double min, double max, Color first, Color next)
        {
            var cat = new ColorCategory(min, max, first, next);
            // Bounds are rounded to whole numbers, so a class from 12.4 to 37.6 is labelled "12 -
            // 38".
            cat.LegendText = min.ToString("0") + " - " + max.ToString("0");
            return cat;
        }

        public ColorScheme CreateColorScheme()
        {
            var sch = new ColorScheme();
            sch.ClearCategories();

            // Each class shades from its own colour to the next class's colour, and the last class
            // stays one solid colour; for red, green and blue classes this gives red to green,
            // green to blue, then blue to blue. The method needs at least one category, and every
            // category must be an EtClassCategory.
            for (int i = 0; i < (categories.Count - 1); i++)
            {
                EtClassCategory cat = categories[i] as EtClassCategory;
                EtClassCategory catnext = categories[i + 1] as EtClassCategory;
                sch.AddCategory(CreateColorCategory(cat.Min, cat.Max, cat.Color, catnext.Color));
            }

            EtClassCategory last = categories[categories.Count - 1] as EtClassCategory;
            sch.AddCategory(CreateColorCategory(last.Min, last.Max, last.Color, last.Color));

            return sch;
        }




        public void CreateDefaultSymbolizer(IDataSet dataSet)
        {
            // TIN sets are checked first, so they never reach the feature-type switch; a dataset
            // that is neither a TIN set nor a feature set gets no symbolizers.
            var tinSet = dataSet as TinFeatureSet;
            if (tinSet != null)
            {
                CreateDefaultTinSymbolizers();
                return;
            }

            var feaSet = dataSet as IFeatureSet;
            if (feaSet != null)
            {
                switch (feaSet.FeatureType)
                {
                    case DotSpatial.Topology.FeatureType.Point:
                    case DotSpatial.Topology.FeatureType.MultiPoint:
                        CreateDefaultPointSymbolizers();
                        break;

                    case DotSpatial.Topology.FeatureType.Line:
                        CreateDefaultLineSymbolizers();
                        break;

                    case DotSpatial.Topology.FeatureType.Polygon:
                        CreateDefaultPolygonSymbolizers();
                        break;

                    default:
                        throw new Exception("Layer type not supported!");
                }
            }
        }



        public string SaveAsString()
        {
            // Header fields are pipe-separated in the order the loader reads them, e.g.
            // "Classified|3|POP|5|5" for type name, ramp index, field, class count and category
            // count.
            var text = Type + "|"
                + SelectedRampIndex + "|"
                + Field + "|"
                + ClassCount + "|"
                + Categories.Count;

            text += Environment.NewLine;

            foreach (var cat in Categories)
            {
                // Each category writes its own line, which the loader hands back to that category
                // type's CreateFromString.
                text += cat.SaveToString();
                text += Environment.NewLine;
            }

            return text;
        }

        /// <summary>
        /// The reader must be positioned at the header line. It consumes exactly that line plus as
        /// many category lines as the header's category count.
        /// </summary>
        public static EtSymbology LoadSymbologyFromString(StreamReader reader)
        {
            string line = reader.ReadLine();
            string[] splitline = line.Split('|');
            SymbologyType type = (SymbologyType) Enum.Parse(typeof (SymbologyType), splitline[0]);
            int rampIndex = Convert.ToInt32(splitline[1]);
            string field = splitline[2];
            int classCount = Convert.ToInt32(splitline[3]);
            int categoryCount = Convert.ToInt32(splitline[4]);
            // The saved class and category counts are expected to agree; the assertion only runs
            // in debug builds.
            System.Diagnostics.Debug.Assert(categoryCount == classCount);


            // The subclass is built only for its type and ramp; any categories its constructor
            // makes are cleared below and replaced by the saved lines.
            EtSymbology symbology;
            switch (type)
            {
                case SymbologyType.Single:
                    symbology = new EtSingleSymbology(rampIndex, false);
                    break;

                case SymbologyType.UniqueValues:
                    // An array of classCount nulls, which only passes the class count on to the
                    // base constructor.
                    object[] uniqueVals = new object[classCount];
                    symbology = new EtUniqueSymbology(splitline[2], uniqueVals, rampIndex);
                    break;

                case SymbologyType.Classified:
                    symbology = new EtClassifiedSymbology(0, 0, classCount, rampIndex);
                    break;

                default:
                    throw new ArgumentException("Invalid symbology data!");
            }

            // Header values are set again after construction, so the saved field and counts
            // override whatever each constructor set.
            symbology.Field = field;
            symbology.ClassCount = classCount;
            symbology.SelectedRampIndex = rampIndex;
            symbology.Categories.Clear();

            // Reads exactly categoryCount more lines, each parsed by the category type that
            // matches the header's symbology type.
            for (int i = 0; i < categoryCount; i++)
            {
                string linecat = reader.ReadLine();

                EtCategory cat;
                switch (type)
                {
                    case SymbologyType.Single:
                        cat = EtSingleCategory.CreateFromString(linecat);
                        break;

                    case SymbologyType.UniqueValues:
                        cat = EtUniqueCategory.CreateFromString(linecat);
                        break;

                    case SymbologyType.Classified:
                        cat = EtClassCategory.CreateFromString(linecat);
                        break;

                    default:
                        throw new ArgumentException("Invalid symbology category data!");
                }
                symbology.Categories.Add(cat);
            }

            return symbology;
        }



    }
}
