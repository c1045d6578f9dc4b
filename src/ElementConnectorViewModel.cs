/*
 * A view model for one named connection point on a sensor. It keeps the wires attached to it and
 * tells the view when its connected state, selection or hotspot position changes. Wires register
 * themselves in AttachedConnections and subscribe to HotspotUpdated when they pick this connector
 * as an end. The collection's add and remove handlers then hook each wire's ConnectionChanged, so
 * a wire gaining or losing an end updates IsConnected here.
 */
using System;
using System.Windows;

namespace PlannerModel
{
    public sealed class ElementConnectorViewModel : Utils.AbstractModelBase
    {
        #region Construction

        public ElementConnectorViewModel(string name)
        {
            Name = name;
            Type = ConnectorType.Undefined;
        }

        #endregion

        #region singular item

        public string Name { get; private set; }
        public ConnectorType Type { get; internal set; }

        /// <summary>
        /// True as soon as any one attached wire has both a source and a destination. A wire
        /// attached by only one end does not count.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                foreach (WireViewModel connection in AttachedConnections)
                    if (connection.SourceConnector != null && connection.DestConnector != null)
                        return true;

                return false;
            }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Counts a wire even if its other end is still empty, so this can be true while
        /// IsConnected is false.
        /// </summary>
        public bool IsConnectionAttached { get { return (AttachedConnections.Count > 0); } }

        public WireViewModel AttachedConnection { get; internal set; }

        #endregion

        #region multiple item

        private Utils.ImpObservableCollection<WireViewModel> attachedConnections = null;
        /// <summary>
        /// Created on first access, and the add and remove handlers are wired up at that moment.
        /// Every wire added later, through any path, is therefore hooked.
        /// </summary>
        public Utils.ImpObservableCollection<WireViewModel> AttachedConnections
        {
            get
            {
                if (attachedConnections == null)
                {
                    attachedConnections = new Utils.ImpObservableCollection<WireViewModel>();
                    attachedConnections.ItemsAdded += attachedConnections_ItemsAdded;
                    attachedConnections.ItemsRemoved += attachedConnections_ItemsRemoved;
                }

                return attachedConnections;
            }
        }

        #endregion

        #region Parent

        /// <summary>
        /// The sensor that owns this connector. Wires read its X and Y to place their end points.
        /// </summary>
        public SensorViewModel ParentSensor { get; internal set; }

        #endregion

        #region Hotspot

        private Point hotspot;
        /// <summary>
        /// Assigning an equal point does nothing. Any other value raises both the property change
        /// and HotspotUpdated, which attached wires use to redraw.
        /// </summary>
        public Point Hotspot
        {
            get { return hotspot; }
            set
            {
                if (hotspot == value)
                    return;

                hotspot = value;
                OnHotspotUpdated();
            }
        }

        private void OnHotspotUpdated()
        {
            OnPropertyChanged("Hotspot");

            if (HotspotUpdated != null)
                HotspotUpdated(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> HotspotUpdated;

        #endregion

        #region Private Methods

        private void attachedConnections_ItemsAdded(object sender, Utils.CollectionItemsChangedEventArgs e)
        {
            foreach (WireViewModel connection in e.Items)
            {
                connection.ConnectionChanged +=
                    new EventHandler<EventArgs>(connection_ConnectionChanged);
            }

            // If we have added the first connection, fire this event to
            // let people know that this is now connected.
            if (AttachedConnections.Count - e.Items.Count == 0)
            {
                OnPropertyChanged("IsConnectionAttached");
                OnPropertyChanged("IsConnected");
            }
        }

        private void attachedConnections_ItemsRemoved(object sender, Utils.CollectionItemsChangedEventArgs e)
        {
            foreach (WireViewModel connection in e.Items)
            {
                connection.ConnectionChanged -=
                    new EventHandler<EventArgs>(connection_ConnectionChanged);
            }

            // If we have removed the last connection, fire this event to
            // let people know that this is no longer connected.
            if (AttachedConnections.Count == 0)
            {
                OnPropertyChanged("IsConnectionAttached");
                OnPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Raised whenever an attached wire changes either end, because that may complete or break
        /// a connection.
        /// </summary>
        private void connection_ConnectionChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("IsConnectionAttached");
            OnPropertyChanged("IsConnected");
        }
        
        #endregion
    }
}
