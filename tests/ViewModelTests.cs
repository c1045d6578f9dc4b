/*
 * Uses xUnit to set out what the view models are expected to do: where a placed node stands, what
 * happens when its only connector is removed, how far apart two nodes measure, how a plan holds
 * nodes, and the order of notifications when a connector's hotspot is set. Each test creates its
 * own view models.
 */
using System.Collections.Generic;
using System.Windows;
using Xunit;

namespace PlannerModel.Tests
{
    public class NodeTests
    {
        [Fact]
        public void PlacedNodeStandsUpAndLeftOfThePointWithOneCombinedConnector()
        {
            NodeViewModel node = new NodeViewModel(new Point(100, 50));

            // The expected Location is the clicked point less 20 on each axis, so (100, 50)
            // becomes (80, 30).
            Assert.Equal(new Point(80, 30), node.Location);
            ConnectorViewModel connector = Assert.Single(node.CombinedConnectors);
            Assert.Equal("Com1", connector.Name);
            Assert.Equal(ConnectorType.Combined, connector.Type);
            Assert.Same(node, connector.ParentNode);
        }

        [Fact]
        public void RemovingTheConnectorReleasesIt()
        {
            NodeViewModel node = new NodeViewModel();
            ConnectorViewModel connector = node.CombinedConnectors[0];

            // The connector is removed through the collection, and it is expected to lose its
            // parent and go back to Undefined.
            node.CombinedConnectors.Remove(connector);

            Assert.Null(connector.ParentNode);
            Assert.Equal(ConnectorType.Undefined, connector.Type);
        }

        [Fact]
        public void DistFromIsTheStraightLineDistance()
        {
            // This is a 3-4-5 triangle: dx 30 and dy 40 give a distance of 50.
            Assert.Equal(50f, new NodeViewModel(new Point(0, 0)).DistFrom(new NodeViewModel(new Point(30, 40))));
        }

        [Fact]
        public void PlanHoldsItsNodes()
        {
            PlanViewModel plan = new PlanViewModel();
            NodeViewModel node = new NodeViewModel(new Point(10, 10));

            plan.Nodes.Add(node);

            Assert.Same(node, Assert.Single(plan.Nodes));
        }
    }

    public class ConnectorTests
    {
        [Fact]
        public void NewHotspotRaisesPropertyChangedThenHotspotUpdated()
        {
            ConnectorViewModel connector = new ConnectorViewModel("Com1");
            List<string> raised = new List<string>();
            connector.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            connector.HotspotUpdated += (s, e) => raised.Add("HotspotUpdated");

            connector.Hotspot = new Point(5, 5);
            // Setting the same point again is expected to raise nothing, so only one pair is
            // recorded, with PropertyChanged before HotspotUpdated.
            connector.Hotspot = new Point(5, 5);

            Assert.Equal(new[] { "Hotspot", "HotspotUpdated" }, raised);
        }
    }
}
