/*
 * Holds the project's ordered layers together with a lookup from each DotSpatial map layer to its
 * Layer, and raises events when layers are added or removed. Add and remove update both
 * collections before notifying, and removals dispose the map layer after listeners have run. Save
 * writes a text project with a header, a version, a layer count and one record per layer. Load
 * checks the header and version and returns plain content records rather than Layer objects, so
 * building map layers is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Serialization;
using DotSpatial.Symbology;
using System.Xml.Serialization;


namespace RenteTix.Workplace
{
    [Serializable]
    internal class Workplace
    {
        /// <summary>
        /// Keeps insertion order, which is the order Save writes and ToString lists.
        /// </summary>
        List<Layer> layers;

        /// <summary>
        /// Keyed by each Layer's MapLayer, for finding the Layer behind a map layer.
        /// </summary>
        Dictionary<ILayer, Layer> indexDict;

        public event WorkplaceChanged LayerAdded;

        public event WorkplaceChanged LayerRemoved;

        public string CurrentFileName { get; set; }

        public string CurrentName
        {
            // For example, a CurrentFileName of projects/site.prj gives site; a null
            // CurrentFileName gives null.
            get { return Path.GetFileNameWithoutExtension(CurrentFileName); }
        }

        public void AddLayer(Layer layer)
        {
            layers.Add(layer);
            // MapLayer must be set and not already present, because Dictionary.Add throws for a
            // null or repeated key.
            indexDict.Add(layer.MapLayer, layer);


            if (LayerAdded != null) LayerAdded(this, new WorkplaceChangedEventArgs() { Layer = layer });
        }

        public void RemoveLayer(Layer layer)
        {
            layers.Remove(layer);
            indexDict.Remove(layer.MapLayer);


            // Listeners run before the Dispose below, so they can still use the map layer.
            if (LayerRemoved != null) LayerRemoved(this, new WorkplaceChangedEventArgs() { Layer = layer });

            layer.MapLayer.Dispose();
        }

        /// <summary>
        /// The index must be in 0..Count-1; otherwise the indexer throws before anything is
        /// changed.
        /// </summary>
        public void RemoveLayerAt(int index)
        {
            var layer = layers[index];
            layers.RemoveAt(index);
            indexDict.Remove(layer.MapLayer);


            if (LayerRemoved != null) LayerRemoved(this, new WorkplaceChangedEventArgs() { Layer = layer });

            layer.MapLayer.Dispose();
        }


        /// <summary>
        /// Always removes the first layer, so each removal raises LayerRemoved and disposes its map
        /// layer, and the loop ends when the list is empty.
        /// </summary>
        public void Clear()
        {
            while (layers.Count > 0) RemoveLayer(layers[0]);           
        }

        public IEnumerable<Layer> Layers
        {
            // Returns the live list, so callers see later changes, and adding or removing while
            // they enumerate throws.
            get { return layers; }
        }

        public Layer GetLayerByMapLayer(ILayer mapLayer)
        {
            Layer value;
            // Gives null for a map layer that was never added or has already been removed.
            if (indexDict.TryGetValue(mapLayer, out value))
            {
                return value;
            }

            return null;
        }

        public Workplace()
        {
            layers = new List<Layer>();

            indexDict = new Dictionary<ILayer, Layer>();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var layer in layers)
            {
                sb.AppendLine(layer.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Joins the layer strings with '*' inside one pair of double quotes; for example, layers A
        /// and B give "A*B".
        /// </summary>
        public string ToStringCmdLine()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\"");
            foreach (var layer in layers)
            {
                sb.Append(layer.ToString());
                sb.Append("*");
            }
            // Removes the trailing '*'; with no layers there is none, and the result is "".
            if (layers.Count > 0) sb.Remove(sb.Length - 1, 1);
            sb.Append("\"");
            return sb.ToString();
        }


        /// <summary>
        /// Always writes the Version 1.0 format, which is the only version Load accepts.
        /// </summary>
        public void Save(Stream stream)
        {
            SaveToStreamV1(stream);
        }

        public static LoadWorkplaceContent[] Load(Stream stream)
        {
            // Disposing the reader also closes the caller's stream.
            using (var reader = new StreamReader(stream))
            {                
                var header = reader.ReadLine();
                // With an empty stream, ReadLine returns null, which is no header either.
                if (header == null || !header.Equals("RenteTix Project", StringComparison.InvariantCulture)) throw new FormatException("Invalid project file!");
                var version = reader.ReadLine();
                // A missing version line reads as null and falls through to the default case.
                switch (version)
                {
                    case "Version 1.0":
                        return LoadFromStreamV1(reader);
                        
                    default:
                        throw new FormatException("Version not supported!");
                }                                                
            }
        }

        /// <summary>
        /// Parsed data for one saved layer; Symbology is null when the record held no scheme or the
        /// layer is an elevation grid.
        /// </summary>
        public class LoadWorkplaceContent
        {
            public GeoFileItem GeoFileItem { get; set; }

            public Scheme Symbology { get; set; }

            public RenteTix.DotSpatialX.Symbology.EtSymbology EtSymbology { get; set; }
        }

        private void SaveToStreamV1(Stream stream)
        {
            // Closing the writer in finally also closes the caller's stream, even when a write
            // fails.
            StreamWriter writer = new StreamWriter(stream);
            DotSpatial.Serialization.XmlSerializer serializer = new DotSpatial.Serialization.XmlSerializer();
            try
            {                
                writer.WriteLine("RenteTix Project");
                writer.WriteLine("Version 1.0");
                writer.WriteLine("Layers:");

                // The count lets LoadFromStreamV1 size its array before reading the records.
                writer.WriteLine(layers.Count.ToString());
                                                
                foreach (var layer in layers)
                {
                    writer.WriteLine(layer.ToString());   // layer
                    // Uses Write, not WriteLine, so any line breaks come from SaveAsString itself;
                    // LoadSymbologyFromString reads this text back from the same reader.
                    writer.Write(layer.EtSymbology.SaveAsString());

                    object symbology = null;

                    // Only point, line and polygon layers supply a scheme; any other map layer
                    // writes a length of 0.
                    var pl = layer.MapLayer as PointLayer;
                    if (pl != null)
                    {                                                
                        symbology = pl.Symbology;                               
                    }

                    var ll = layer.MapLayer as LineLayer;
                    if (ll != null)
                    {
                        symbology = ll.Symbology;
                    }

                    var pll = layer.MapLayer as PolygonLayer;
                    if (pll != null)
                    {
                        symbology = pll.Symbology;
                    }

                    if (symbology == null)
                    {
                        writer.WriteLine("0"); // symbol length
                    }
                    else
                    {
                        string symbolXml = serializer.Serialize(symbology);                        
                        // The length counts characters, which is what ReadBlock counts on load;
                        // for example, a 1200-character XML writes "1200" on one line and then the
                        // XML.
                        writer.WriteLine(symbolXml.Length); // symbol length
                        writer.WriteLine(symbolXml);
                    }                                       
                }                

                writer.Flush();
            }
            finally
            {
                writer.Close();
            }

        }

        private static LoadWorkplaceContent[] LoadFromStreamV1(StreamReader reader)
        {
            DotSpatial.Serialization.XmlDeserializer xmlDeserializer = new DotSpatial.Serialization.XmlDeserializer();
            
            // Skips the "Layers:" line.
            reader.ReadLine();
            // int.Parse throws for a line that is not a number, and for null if the stream has
            // ended.
            var layerCount = int.Parse(reader.ReadLine());

            var value = new LoadWorkplaceContent[layerCount];

            for (int i = 0; i < layerCount; i++)
            {
                var geoFileItem = GeoFileItem.FromString(reader.ReadLine());

                // Consumes the text written by SaveAsString, leaving the reader on the symbol
                // length line.
                var etSymbology = RenteTix.DotSpatialX.Symbology.EtSymbology.LoadSymbologyFromString(reader);               
                
                FeatureScheme symbology = null;

                var symbLength = int.Parse(reader.ReadLine());
                if (symbLength > 0)
                {
                    char[] symbChars = new char[symbLength];
                    // Reads exactly symbLength characters, which may cross line breaks inside the
                    // XML; the next ReadLine then drops the line end that WriteLine added.
                    reader.ReadBlock(symbChars, 0, symbLength);
                    reader.ReadLine();
                    string symbString = new string(symbChars);

                    // An elevation grid's stored XML is read past but not deserialized.
                    if (geoFileItem.GeoType == GeoType.ElevationGrid)
                    {
                        symbology = null;
                    }
                    else
                    {              
                        symbology = xmlDeserializer.Deserialize<FeatureScheme>(symbString);
                    }
                }

                if (symbology != null)
                {
                    // Copies symbolizers by position: category j of EtSymbology gets a clone of
                    // the scheme's j-th category, so the scheme needs at least as many categories
                    // or ElementAt throws.
                    for (int j = 0; j < etSymbology.Categories.Count; j++)
                    {
                        var symb = ((ICloneable)(symbology.GetCategories().ElementAt(j).Symbolizer)).Clone();
                        // A clone that is not a FeatureSymbolizer becomes null through the as
                        // cast.
                        etSymbology.Categories[j].Symbolizer = symb as FeatureSymbolizer;
                    }
                }


                value[i] = new LoadWorkplaceContent()
                {
                    GeoFileItem = geoFileItem,
                    Symbology = symbology,
                    EtSymbology = etSymbology,
                };
            }

            return value;

        }
    }
}
