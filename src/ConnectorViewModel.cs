using System;
using System.Windows;
namespace PlannerModel
{
    using Utils;

    /// <summary>
    /// A UI-friendly wrapper for a Connector object.
    /// </summary>
    public sealed class ConnectorViewModel : AbstractModelBase
    {
        Point hotspot;
        bool isSelected;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">This connector's name, which will be set in the Name property.</param>
        public ConnectorViewModel(string name)
        {
            this.Name = name;
            // Stays Undefined until the connector is added to a node's CombinedConnectors, which
            // sets it to Combined.
            this.Type = ConnectorType.Undefined;
        }

        /// <summary>
        /// Gets the name of the connector.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the connector.
        /// </summary>
        public ConnectorType Type
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets whether a complete connection is attached to the connector.
        /// </summary>
        public bool IsConnected
        {
            // True only if some attached connection has both ends set. A half-attached connection
            // alone does not count.
            get 
            {
                foreach (ConnectionViewModel conn in this.AttachedConnections)
                {
                    if (conn.SourceConnector != null && conn.DestConnector != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the connector is currently selected.  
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
        /// Gets wheter any connections are attached to the connector.
        /// </summary>
        public bool IsConnectionAttached
        {
            get
            {
                return this.AttachedConnections.Count > 0;
            }
        }


        /// <summary>
        /// Gets the connection attached to the connector.
        /// </summary>
        public ConnectionViewModel AttachedConnection
        {
            get;
            internal set;
        }
        
        /// <summary>
        /// Gets the connections attached to the connector.
        /// </summary>
        public ImpObservableCollection<ConnectionViewModel> AttachedConnections
        {
            get
            {
                // Created on first access, with the add and remove handlers hooked exactly once.
                if (this.attachedConnections == null)
				{
					this.attachedConnections = new ImpObservableCollection<ConnectionViewModel>();
					this.attachedConnections.ItemsAdded += new System.EventHandler<CollectionItemsChangedEventArgs>(attachedConnections_ItemsAdded);
					this.attachedConnections.ItemsRemoved += new System.EventHandler<CollectionItemsChangedEventArgs>(attachedConnections_ItemsRemoved);
				}

				return attachedConnections;
            }
        }
        ImpObservableCollection<ConnectionViewModel> attachedConnections = null;

        /// <summary>
        /// Gets the the node that this connector belongs to.
        /// </summary>
        public NodeViewModel ParentNode
        {
            get;
            internal set;
        }

        /// <summary>
        /// Raised when the Hotspot property is updated.
        /// </summary>
        public event EventHandler<EventArgs> HotspotUpdated;

        /// <summary>
        /// Gets/sets the current hotspot (e.g. where a connection actually attaches to).  
        /// Setting a new value raises the HotspotUpdated event.
        /// </summary>
        public Point Hotspot
        {
            get
            {
                return this.hotspot;
            }
            set
            {
                // Only a real change raises HotspotUpdated. Attached connections therefore rebuild
                // their geometry only when the point moves.
                if (this.hotspot == value)
                {
                    return;
                }
                this.hotspot = value;
                OnHotspotUpdated();
            }
        }

        /// <summary>
        /// Called when an item is added to AttachedConnections.
        /// We hook to its ConnectionChanged event.
        /// </summary>
        void attachedConnections_ItemsAdded(object sender, CollectionItemsChangedEventArgs e)
        {
            foreach (ConnectionViewModel connection in e.Items)
            {
                connection.ConnectionChanged += new EventHandler<EventArgs>(connection_ConnectionChanged);
            }
            // If this is the first connection added, then send property notification that IsConnectionAttached and IsConnected may have changed.
            if (this.AttachedConnections.Count - e.Items.Count == 0)
            {
                OnPropertyChanged("IsConnectionAttached");
                OnPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Called when an item is removed from AttachedConnections.
        /// We unhook from its ConnectionChanged event.
        /// </summary>
		void attachedConnections_ItemsRemoved(object sender, CollectionItemsChangedEventArgs e)
		{
			foreach (ConnectionViewModel connection in e.Items)
			{
				// Unhooking with a new delegate instance works because delegates compare by target
				// and method.
				connection.ConnectionChanged -= new EventHandler<EventArgs>(connection_ConnectionChanged);
			}
            // If all connections have been removed, then send property notification that IsConnectionAttached and IsConnected may have changed.
            if (this.AttachedConnections.Count == 0)
            {
                OnPropertyChanged("IsConnectionAttached");
                OnPropertyChanged("IsConnected");
            }
		}

        /// <summary>
        /// Called whenever a connection attached to this connector raises the ConnectionChanged event.
        /// </summary>
		void connection_ConnectionChanged(object sender, EventArgs e)
		{
            // A connection gaining or losing an end can change IsConnected without changing the
            // collection.
            OnPropertyChanged("IsConnectionAttached");
            OnPropertyChanged("IsConnected");
        }

        /// <summary>
        /// Raised the HotspotUpdated event.
        /// </summary>
        void OnHotspotUpdated()
        {
            // PropertyChanged is raised before HotspotUpdated. Listeners to the event see bindings
            // that are already notified.
            OnPropertyChanged("Hotspot");
            if (this.HotspotUpdated != null)
            {
                this.HotspotUpdated(this, EventArgs.Empty);
            }
        }
    }
}
