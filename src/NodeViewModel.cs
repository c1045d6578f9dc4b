/*
 * Models one point on the plan that segments join: its position as X, Y and Location, an ID built
 * from time plus a shared random generator, a type, selection and z-order, and a lazily created
 * connector list. Both constructors add one connector. The list's add and remove handlers set and
 * clear each connector's parent node and type, which is how ConnectionViewModel reaches node
 * coordinates from a connector. X and Y hold the position; Location is rebuilt from them on every
 * read, and its setter goes through them. AttachedConnections gathers every connector's segments
 * into a new list on each read.
 */
namespace PlannerModel
{
    using System;
    using System.Windows;
    using Utils;
    using System.Collections.Generic;

    /// <summary>
    /// A UI-friendly wrapper for a Node object.
    /// </summary>
    public class NodeViewModel : AbstractModelBase
    {
        Point location;
        Point pairedNodeLocation; //only used for door nodes
        int nodeID;
        /// <summary>
        /// One generator per class, shared by all nodes, so nodes made in the same millisecond get
        /// different draws.
        /// </summary>
        static readonly Random random = new Random();

        public enum NodeType { WallNode, IzNode, IntrusionNode }

        NodeType type;
        string name = string.Empty;
        double x = 0;
        double y = 0;
        int zIndex = 0;
        Size size = Size.Empty;
        ImpObservableCollection<ConnectorViewModel> combinedConnectors = null;
        bool isSelected = false;
        bool isDoorNode= false;

        /// <summary>
        /// Constructor
        /// </summary>
        public NodeViewModel()
        {

            // The field is still null here, so the getter creates the collection and hooks its
            // handlers. The Add then fires ItemsAdded, which makes this node the connector's
            // parent and sets the connector's type to Combined.
            if (combinedConnectors == null)
                this.CombinedConnectors.Add(new ConnectorViewModel("Com1"));
        }
        /// <summary>
        /// Places the node 20 units up and left of the given point, so (120, 80) gives Location
        /// (100, 60); ConnectionViewModel adds the 20 back.
        /// </summary>
        public NodeViewModel(Point nodeLocation)
        {
            this.name = "Node_";
            this.Location = new Point(nodeLocation.X - 20, nodeLocation.Y - 20);
            if (combinedConnectors == null)
                this.CombinedConnectors.Add(new ConnectorViewModel("Com1"));

            //figure out unique ID for this node using random number generator and time in milisecond
            nodeID = Int32.Parse(DateTime.Now.ToString("HHmmssfff")) + random.Next();

        }

        /// <summary>
        /// ID built from the time of day plus a random draw, or 0 after the parameterless
        /// constructor. An equal value raises no notification.
        /// </summary>
        public int NodeID
        {
            get
            {
                return this.nodeID;
            }
            set
            {
                if (this.nodeID == value)
                {
                    return;
                }
                this.nodeID = value;
                OnPropertyChanged("NodeID");
            }
        }

        /// <summary>
        /// Gets nodeType. 
        /// </summary>
        public NodeType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                if (this.type == value)
                {
                    return;
                }
                this.type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// node name 
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                if (this.name == value)
                {
                    return;
                }
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the node is current selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (this.isSelected == value)
                {
                    return;
                }
                this.isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the node is a door node
        /// </summary>
        public bool IsDoorNode
        {
            get
            {
                return this.isDoorNode;
            }
            set
            {
                if (this.isDoorNode == value)
                {
                    return;
                }
                this.isDoorNode = value;
                OnPropertyChanged("IsDoorNode");
            }
        }

        /// <summary>
        /// Node x-coordinate on plan
        /// </summary>
        public double X
        {
            get { return this.x; }
            // An equal value returns early. Otherwise the location field is kept in step, and the
            // setter raises X but not Location.
            set
            {
                if (this.x == value) return;
                        
                this.x = value;
                this.location.X = value;
                OnPropertyChanged("X");
            }
        }

        /// <summary>
        /// Node y-coordinate on plan
        /// </summary>
        public double Y
        {
            get { return this.y; }
            set
            {
                if (this.y == value) return;
                
                this.y = value;
                this.location.Y = value;
                OnPropertyChanged("Y");
            }
        }

        /// <summary>
        /// A Location presentation of X and Y.
        /// </summary>
        public Point Location
        {
            // Rebuilt from X and Y on every read. The setter's X and Y assignments may return
            // early on equal values, but Location is always notified.
            get { return new Point(this.X, this.Y); }
            set
            {
                this.location = value;
                this.X = value.X;
                this.Y = value.Y;
                OnPropertyChanged("Location");
            }
        }

        /// <summary>
        /// Written by ConnectionViewModel.UpdateDoorPoints with the other door node's location, and
        /// notifies on every set.
        /// </summary>
        public Point PairedNodeLocation
        {
            get { return this.pairedNodeLocation; }
            set
            {
                this.pairedNodeLocation = value;
                OnPropertyChanged("PairedNodeLocation");
            }
        }

        /// <summary>
        /// Gets/sets the zindex of the node when it is displayed.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return this.zIndex;
            }
            set
            {
                if (this.zIndex == value)
                {
                    return;
                }
                this.zIndex = value;
                OnPropertyChanged("ZIndex");
            }
        }

        public Size Size
        {
            get
            {
                return this.size;
            }
            set
            {
                // Only a real change raises SizeChanged; no PropertyChanged is raised for Size.
                if (this.size == value)
                {
                    return;
                }
                this.size = value;
                
                if (this.SizeChanged != null)
                {
                    this.SizeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised when the Size has been changed.
        /// </summary>
        public event EventHandler<System.EventArgs> SizeChanged;

        /// <summary>
        /// Gets the connector belonging to the node.
        /// </summary>
        public ImpObservableCollection<ConnectorViewModel> CombinedConnectors
        {
            get
            {
                if (this.combinedConnectors == null)
                {
                    this.combinedConnectors = new ImpObservableCollection<ConnectorViewModel>();
                    this.combinedConnectors.ItemsAdded += new EventHandler<CollectionItemsChangedEventArgs>(CombinedConnectors_ItemsAdded);
                    this.combinedConnectors.ItemsRemoved += new EventHandler<CollectionItemsChangedEventArgs>(CombinedConnectors_ItemsRemoved);
                    
                }
                return combinedConnectors;
            }
        }

        /// <summary>
        /// Gets the connections attached to this node.
        /// </summary>
        public ICollection<ConnectionViewModel> AttachedConnections
        {
            // Returns a fresh list on each read, so adding to it changes nothing on the node. A
            // segment attached at two of this node's connectors appears once for each.
            get
            {
                List<ConnectionViewModel> col = new List<ConnectionViewModel>();
                foreach (ConnectorViewModel cons in this.CombinedConnectors)
                {
                    col.AddRange(cons.AttachedConnections);
                }
                return col;
            }
        }
        //calculate distance from one node to another
        
        public float DistFrom(NodeViewModel node)
        {
            // Euclidean distance from the x and y fields, narrowed to float: (0, 0) to (3, 4)
            // gives 5.
            return (float)Math.Sqrt(Math.Pow(x - node.x, 2) + Math.Pow(y - node.y, 2));
        }

        private void CombinedConnectors_ItemsAdded(object sender, CollectionItemsChangedEventArgs e)
        {
            // Every added connector points back to this node and becomes Combined.
            foreach (ConnectorViewModel con in e.Items)
            {
                con.ParentNode = this;
                con.Type = ConnectorType.Combined;
                
            }
        }

        private void CombinedConnectors_ItemsRemoved(object sender, CollectionItemsChangedEventArgs e)
        {
            // A removed connector loses its parent and goes back to Undefined, so code that reads
            // its ParentNode must allow for null.
            foreach (ConnectorViewModel con in e.Items)
            {
                con.ParentNode = null;
                con.Type = ConnectorType.Undefined;
            }
        }
    }
}
