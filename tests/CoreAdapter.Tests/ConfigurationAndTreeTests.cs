/*
 * The tests read the shipped adapter configuration through CoreAdapterXML and check how it maps
 * node types, icons, expansion states, default methods and context menus, then search a small
 * device tree built by hand. Each test gets a fresh parser from Parser(), so no parser state
 * passes from one test to another. The tree test builds root, then system under it, then board
 * under system, taking each node id from tree.LatestID as it counts up.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using torneTec.PlatformManagement.CoreAdapter;
using torneTec.PlatformManagement.CoreAdapter.Resources;

namespace CoreAdapter.Tests
{
    /// <summary>
    /// The shipped adapter configuration read through CoreAdapterXML, and the rules of the device tree.
    /// </summary>
    [TestFixture]
    public class ConfigurationAndTreeTests
    {
        /// <summary>
        /// Parses the embedded configuration text anew on each call.
        /// </summary>
        private static CoreAdapterXML Parser()
        {
            return new CoreAdapterXML(Contents.PlatformManagementCoreAdapter);
        }

        [Test]
        public void ShippedConfigurationMapsTypesIconsAndDefaults()
        {
            CoreAdapterXML parser = Parser();
            Assert.That(parser.Doc, Is.Not.Null);
            // An exact name maps to itself, "DS2655" maps through a star pattern, and a name no
            // entry matches falls back to "Default".
            Assert.That(parser.GetTypeByCoreNodeType("CN"), Is.EqualTo("CN"));
            Assert.That(parser.GetTypeByCoreNodeType("DS2655"), Is.EqualTo("HILBoard"), "star match");
            Assert.That(parser.GetTypeByCoreNodeType("Rack"), Is.EqualTo("Device"));
            Assert.That(parser.GetTypeByCoreNodeType("Unknown"), Is.EqualTo("Default"));
            // Each type is expected to give three icon indices.
            Assert.That(parser.GetIconsByType("Board"), Is.EqualTo(new[] { 8, 9, 8 }));
            Assert.That(parser.GetIconsByType("Default"), Is.EqualTo(new[] { 23, 23, 23 }));
            Assert.That(parser.GetExpansionStateByType("HilSystem"), Is.True);
            Assert.That(parser.GetExpansionStateByType("HILBoard"), Is.False);
            Assert.That(parser.GetDefaultMethodByType("Device"), Is.EqualTo(4));
            // -1 is expected for a type that has no default method.
            Assert.That(parser.GetDefaultMethodByType("System"), Is.EqualTo(-1));
            Assert.That(parser.getStackIcons().Count, Is.EqualTo(9));

            // Inline XML checks the ';' separators: the last entry of a list still counts without
            // a trailing ';', both for plain and star entries.
            var unended = new CoreAdapterXML("<A><TYPEDEF><Board>Board;Carrier</Board><HILBoard>DS*</HILBoard></TYPEDEF></A>");
            Assert.That(unended.GetTypeByCoreNodeType("Carrier"), Is.EqualTo("Board"), "last entry without ';'");
            Assert.That(unended.GetTypeByCoreNodeType("DS2655"), Is.EqualTo("HILBoard"), "star entry without ';'");
            // The empty entry between ";;" is skipped, and the "IO*" entry after it still matches
            // "IO7".
            var gap = new CoreAdapterXML("<A><TYPEDEF><HILBoard>DS*;;IO*</HILBoard></TYPEDEF></A>");
            Assert.That(gap.GetTypeByCoreNodeType("IO7"), Is.EqualTo("HILBoard"), "an empty entry is skipped");
        }

        [Test]
        public void ContextMenuTreesHaveConsecutiveIdsAndTheAdaptersCommands()
        {
            CoreAdapterXML parser = Parser();
            Assert.That(parser.GetContextMenuByType("System"), Is.Null, "no menu");

            CoreAdapterContextMenuTree rack = parser.GetContextMenuByType("Device");
            var nodes = new List<PlatformManagerCoreAdapterContextMenuNode>();
            // Collects nodes by asking for ids 1, 2, 3 and so on until one is not found, so the
            // expected count of 11 holds only if the ids run without gaps from 1.
            for (int id = 1; rack.SearchNodeByID(id, rack.Root) != null; id++)
            {
                nodes.Add(rack.SearchNodeByID(id, rack.Root));
            }
            Assert.That(nodes.Count, Is.EqualTo(11));
            // The Type 0 nodes are expected to carry these eight command ids; EquivalentTo ignores
            // their order.
            Assert.That(nodes.Where(n => n.Type == 0).Select(n => n.CmdId), Is.EquivalentTo(new[] { 1, 2, 4, 7, 9, 3, 0, 8 }));
            Assert.That(nodes[0].Text, Is.EqualTo("ID_ContextMenu_Application"));
            // Node id 4 is expected to be this checkbox, and node id 5 a child of node id 1, which
            // fits ids handed out breadth first.
            Assert.That(nodes[3].Text, Is.EqualTo("ID_ContextMenu_IOCircuitCheckbox"), "breadth first");
            Assert.That(nodes[4].Parent, Is.SameAs(nodes[0]));

            List<CoreAdapterContextMenuTree> trees = CoreAdapterContextMenuTree.InitContextTrees(parser);
            Assert.That(trees.Select(t => t.ModuleType), Does.Contain("HILBoard").And.Contain("Application").And.Not.Contain("System"));
        }

        [Test]
        public void TreeSearchesByNameAndIdAndStopsBelowAMatch()
        {
            CoreAdapterXML parser = Parser();
            var tree = new CoreAdapterDeviceTree(null, "Interface", "Host", -1, parser, 7, null);
            // The post-increment gives system the current LatestID and board the next one, so
            // board's id is one higher.
            var system = new CoreAdapterDeviceNode(null, "1", "System", tree.Root, tree.LatestID++, -1, parser, 7, null);
            var board = new CoreAdapterDeviceNode(null, "2", "Board", system, tree.LatestID++, -1, parser, 7, null);
            tree.Root.AddChild(system);
            system.AddChild(board);

            // Board is found both by its name "2" and by its id.
            Assert.That(tree.SearchNode("2", tree.Root), Is.SameAs(board));
            Assert.That(tree.SearchNode(board.Id, tree.Root), Is.SameAs(board));
            Assert.That(tree.SearchNode("missing", tree.Root), Is.Null);
            // With true the search goes on below a match, so both nodes come back in tree order;
            // the root is expected not to pass the filter.
            Assert.That(tree.Search(n => n.Id > 0, tree.Root, true), Is.EqualTo(new[] { system, board }));
            // With false the search does not descend below a matching node, so board under the
            // matching system is left out.
            Assert.That(tree.Search(n => n.Id > 0, tree.Root, false), Is.EqualTo(new[] { system }), "not below a match");
        }
    }
}
