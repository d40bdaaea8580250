/*
 * Tests for saving and opening outlines and for NodeTree events. Shape renders a tree as Id:Title
 * with children in parentheses, so a whole outline compares as one string.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Lormezo.Core.Generic;
using Lormezo.Core.Serialization;
using Xunit;

namespace Lormezo.Core.Tests
{
    public class OutlineTests : TempFolder
    {
        private static string Shape(INode<TermEntry> node)
        {
            return string.Join(",", node.Children.Select(c => c.Data.Id + ":" + c.Data.Title + (c.Children.Count > 0 ? "(" + Shape(c) + ")" : "")));
        }

        /// <summary>
        /// Structure, parent links and entry color survive a save and open, even with a handler
        /// attached before saving, because events are not serialized. A file holding any other
        /// serialized object makes OpenOutline throw SerializationException.
        /// </summary>
        [Fact]
        public void OutlineIsSavedAndOpenedInTheSameShape()
        {
            NodeTree<TermEntry> outline = new NodeTree<TermEntry>();
            INode<TermEntry> birds = outline.AddChild(new TermEntry("b", "Birds", "Red"));
            birds.AddChild(new TermEntry("o", "Owls"));
            birds.AddChild(new TermEntry("c", "Crows"));
            outline.AddChild(new TermEntry("f", "Fish"));
            outline.Inserted += (s, e) => { };

            string file = PathOf("outline.bin");
            Serializer.SaveOutline(file, outline);
            ITree<TermEntry> opened = Serializer.OpenOutline(file);

            Assert.Equal("b:Birds(o:Owls,c:Crows),f:Fish", Shape(opened));
            Assert.Same(opened.Children[0], opened.Children[0].Children[1].Parent);
            Assert.Equal("Red", opened.Children[0].Data.Color);

            using (FileStream fs = File.Create(PathOf("other.bin")))
            {
                new BinaryFormatter().Serialize(fs, new List<string> { "not an outline" });
            }
            Assert.Throws<SerializationException>(() => Serializer.OpenOutline(PathOf("other.bin")));
        }

        /// <summary>
        /// Insertions, data changes and removals at any depth reach the root's handlers in order.
        /// Remove leaves the node parentless and its old parent childless. The copy, taken after
        /// the data change, still holds c, and nothing done to it adds to seen.
        /// </summary>
        [Fact]
        public void TreeRaisesItsEventsAndItsCopyCarriesNoHandlers()
        {
            NodeTree<string> tree = new NodeTree<string>();
            List<string> seen = new List<string>();
            tree.Inserted += (s, e) => seen.Add(e.Operation + " " + e.Node.Data);
            tree.Removed += (s, e) => seen.Add("Removed " + e.Node.Data);
            tree.DataChanged += (s, e) => seen.Add("Data " + e.Data);

            INode<string> a = tree.AddChild("a");
            INode<string> b = a.AddChild("b");
            b.Data = "c";
            ITree<string> copy = tree.Copy();
            b.Remove();

            Assert.Equal(new[] { "Child a", "Child b", "Data c", "Removed c" }, seen);
            Assert.Empty(a.Children);
            Assert.Null(b.Parent);

            copy.Children[0].Children[0].Data = "d";
            copy.Children[0].AddChild("e");
            copy.Children[0].Children[0].Remove();
            Assert.Equal(4, seen.Count);
            // Removing the copied c node leaves e as a's only child.
            Assert.Equal("a(e)", copy.Children[0].Data + "(" + copy.Children[0].Children[0].Data + ")");
        }
    }
}
