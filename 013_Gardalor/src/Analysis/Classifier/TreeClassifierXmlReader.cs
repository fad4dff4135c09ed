using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using CommonTools.Indexator;

namespace Gardalor.Analysis.Classifier
{
    /// <summary>
    /// Reads a classifier tree:
    /// <code>
    /// &lt;Classifier WindowWidth="8" WindowHeight="16"&gt;
    ///   &lt;Class Id="0" /&gt;
    ///   &lt;Stage MinSize="16"&gt;
    ///     &lt;Node X="0" Y="0" Width="8" Height="16" [RefX RefY RefWidth RefHeight] Threshold="60"&gt;
    ///       &lt;Leaf Class="0" Score="0.9" /&gt;   (feature at most Threshold)
    ///       &lt;Leaf Class="-1" /&gt;               (above it; either may be a Node)
    ///     &lt;/Node&gt;
    ///   &lt;/Stage&gt;
    /// &lt;/Classifier&gt;
    /// </code>
    /// </summary>
    public class TreeClassifierXmlReader
    {
        public void ReadFromXml(XmlReader reader, ClassifierTree tree)
        {
            var root = XElement.Load(reader);
            tree.WindowWidth = Int(root, "WindowWidth");
            tree.WindowHeight = Int(root, "WindowHeight");
            foreach (var c in root.Elements("Class"))
                tree.AddClass(Int(c, "Id"));
            foreach (var s in root.Elements("Stage"))
            {
                var first = s.Element("Node") ?? s.Element("Leaf");
                tree.AddStage(new ScaleStage { MinSize = Int(s, "MinSize"), Root = first == null ? null : ReadNode(first) });
            }
        }

        private static ClassifierNode ReadNode(XElement e)
        {
            var node = new ClassifierNode();
            if (e.Name == "Leaf")
            {
                node.ClassId = Int(e, "Class");
                node.Score = Double(e, "Score");
                return node;
            }
            node.Feature = new Rectangle(Int(e, "X"), Int(e, "Y"), Int(e, "Width"), Int(e, "Height"));
            node.Reference = new Rectangle(Int(e, "RefX"), Int(e, "RefY"), Int(e, "RefWidth"), Int(e, "RefHeight"));
            node.Threshold = Double(e, "Threshold");
            var children = new List<XElement>();
            foreach (var child in e.Elements())
                if (child.Name == "Node" || child.Name == "Leaf")
                    children.Add(child);
            if (children.Count != 2)
                throw new XmlException("A classifier node needs two children, Node or Leaf.");
            node.Below = ReadNode(children[0]);
            node.Above = ReadNode(children[1]);
            return node;
        }

        private static int Int(XElement e, string name)
        {
            var attribute = e.Attribute(name);
            return attribute == null ? 0 : int.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        private static double Double(XElement e, string name)
        {
            var attribute = e.Attribute(name);
            return attribute == null ? 0 : double.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Object classes of the detectors; a classifier's class id is the value of its class.
    /// </summary>
    public enum PossibleClasses
    {
        Human = 0,
        Vehicle = 1
    }

    public static class CameraClassFilter
    {
        /// <summary>
        /// The classes that can be seen from the camera: people anywhere, vehicles only in the street.
        /// </summary>
        public static List<PossibleClasses> GetPossibleClasses(CamerasPositions position)
        {
            var classes = new List<PossibleClasses> { PossibleClasses.Human };
            if (position == CamerasPositions.StreetHorizontal || position == CamerasPositions.StreetVertical)
                classes.Add(PossibleClasses.Vehicle);
            return classes;
        }
    }
}
