/*
 * Holds one plan's nodes, wall segments, wires and sensors, plus its size and project name, with
 * each collection created on first read. Removing wall segments or wires clears each removed
 * item's source and destination connectors. For wall segments this runs the ConnectionViewModel
 * setters, which take the segment off its connectors' lists and unhook the hotspot events. Nodes
 * and sensors get no handlers, and the class raises no change notifications.
 */
using System;
using System.Linq;
using Utils;

namespace PlannerModel
{
    public sealed class PlanViewModel
    {
        ImpObservableCollection<NodeViewModel> nodes = null;
        ImpObservableCollection<ConnectionViewModel> wallSegments = null;
        ImpObservableCollection<WireViewModel> wires = null;
        ImpObservableCollection<SensorViewModel> sensors = null;

        public PlanViewModel()
        {
            
        }

        private string projectName;
        private double width;
        private double height;

        public double Width
        {
            get { return width; }
            set { width = value;}
        }
        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public string ProjectName
        {
            get { return projectName; }
            set { projectName = value; }
        }

        public ImpObservableCollection<NodeViewModel> Nodes
        {
            get
            {
                if (this.nodes == null)
                {
                    this.nodes = new ImpObservableCollection<NodeViewModel>();
                }
                return this.nodes;
            }
        }

        public ImpObservableCollection<SensorViewModel> Sensors
        {
            get
            {
                if (this.sensors == null)
                {
                    this.sensors = new ImpObservableCollection<SensorViewModel>();
                }
                return this.sensors;
            }
        }

        public ImpObservableCollection<WireViewModel> Wires
        {
            get
            {
                if (this.wires == null)
                {
                    this.wires = new ImpObservableCollection<WireViewModel>();
                    this.wires.ItemsRemoved += new EventHandler<CollectionItemsChangedEventArgs>(Wires_ItemsRemoved);
                }
                return wires;
            }
            // A collection assigned here gets the same ItemsRemoved handler as one the getter
            // creates.
            set 
            {
                wires = value;
                if (this.wires != null)
                {
                    this.wires.ItemsRemoved += new EventHandler<CollectionItemsChangedEventArgs>(Wires_ItemsRemoved);
                }
            }
        }

        /// <summary>
        /// Only ItemsRemoved is hooked, so adding a segment triggers nothing here.
        /// </summary>
        public ImpObservableCollection<ConnectionViewModel> WallSegments
        {
            get
            {
                if (this.wallSegments == null)
                {
                    this.wallSegments = new ImpObservableCollection<ConnectionViewModel>();
                    this.wallSegments.ItemsRemoved += new EventHandler<CollectionItemsChangedEventArgs>(Connections_ItemsRemoved);
                }
                return wallSegments;
            }
        }

        private void Connections_ItemsRemoved(object sender, CollectionItemsChangedEventArgs e)
        {
            // When removing a connection, be sure to disconnect from connectors first.
            foreach (ConnectionViewModel connection in e.Items)
            {
                // Setting each end to null takes the segment off that connector's list and stops
                // its hotspot updates. The segment's Points and hotspots keep their last values.
                connection.SourceConnector = null;
                connection.DestConnector = null;
            }
        }
        private void Wires_ItemsRemoved(object sender, CollectionItemsChangedEventArgs e)
        {
            // When removing a connection, be sure to disconnect from connectors first.
            foreach (WireViewModel connection in e.Items)
            {
                // Removed wires lose both connectors; the wires are not otherwise changed here.
                connection.SourceConnector = null;
                connection.DestConnector = null;
            }

        }
    }
}
