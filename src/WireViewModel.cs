/*
 * A view model for one wire between two sensor connectors. It holds display state such as name,
 * type, brushes, selection and z-order, plus the geometry the view draws. Setting SourceConnector
 * or DestConnector adds the wire to that connector's AttachedConnections and subscribes to its
 * HotspotUpdated event. Each hotspot change is stored shifted by 20 and then rebuilds two shapes:
 * Points, a right-angled path, and Wire1/Wire2, two parallel lines offset 3 units to either side.
 * StartX, StartY, EndX and EndY read and write the parent sensors' coordinates directly, so they
 * need both connectors and their sensors to be set.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace PlannerModel
{
    public class WireViewModel : Utils.AbstractModelBase
    {
        #region Public interface

        /// <summary>
        /// One shared array pairs each WireType with its display label. WireTypeKeyList returns
        /// this same instance to every wire, so it is a common item source for a type picker.
        /// </summary>
        static readonly KeyValuePair<WireType, string>[] wireTypeKeyList = new KeyValuePair<WireType, string>[]{new KeyValuePair<WireType, string>(WireType.WireOne, "Jednožilový"),
      new KeyValuePair<WireType, string>(WireType.WireTwo, "Dvoužilový"),
       new KeyValuePair<WireType, string>(WireType.DataBus, "Datová sběrnice")};

        private string name = string.Empty;
        /// <summary>
        /// Like most setters here, this one raises its change notification on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public KeyValuePair<WireType, string>[] WireTypeKeyList
        {
            get
            {
                return wireTypeKeyList;
            }
        }

        private string description = string.Empty;

        private Brush wire1Brush = Brushes.Black;
        public Brush Wire1Brush
         {
            get { return wire1Brush; }
            set
            {
                wire1Brush = value;
                OnPropertyChanged("Wire1Brush");
            }
        }

        private Brush wire2Brush = Brushes.Black;
        public Brush Wire2Brush
        {
            get { return wire2Brush; }
            set
            {
                wire2Brush = value;
                OnPropertyChanged("Wire2Brush");
            }
        }

        /// <summary>
        /// Wire1Start/Wire1End and Wire2Start/Wire2End are set by UpdateWires. They are the two
        /// parallel strokes drawn for the wire, each coloured by its own brush.
        /// </summary>
        private Point wire1Start;
        public Point Wire1Start
        {
            get { return wire1Start; }
            set
            {
                wire1Start = value;
                OnPropertyChanged("Wire1Start");
            }
        }

        private Point wire2Start;
        public Point Wire2Start
        {
            get { return wire2Start; }
            set
            {
                wire2Start = value;
                OnPropertyChanged("Wire2Start");
            }
        }

        private Point wire1End;
        public Point Wire1End
        {
            get { return wire1End; }
            set
            {
                wire1End = value;
                OnPropertyChanged("Wire1End");
            }
        }

        private Point wire2End;
        public Point Wire2End
        {
            get { return wire2End; }
            set
            {
                wire2End = value;
                OnPropertyChanged("Wire2End");
            }
        }

        private int thickness;
        public int Thickness
        {
            get { return thickness; }
            set
            {
                thickness = value;
                OnPropertyChanged("Thickness");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        private WireType type;
        public WireType Type
        {
            get { return type; }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }

        private double mouseClickX;
        public double MouseClickX
        {
            get { return mouseClickX; }
            set
            {
                mouseClickX = value;
                OnPropertyChanged("MouseClickX");
            }
        }

        private double mouseClickY;
        public double MouseClickY
        {
            get { return mouseClickY; }
            set
            {
                mouseClickY = value;
                OnPropertyChanged("MouseClickY");
            }
        }

        /// <summary>
        /// Reads the source sensor's X. Assigning moves that sensor, but only StartX is announced
        /// from this wire. If SourceConnector or its ParentSensor is null, access throws
        /// NullReferenceException.
        /// </summary>
        public double StartX
        {
            get { return this.SourceConnector.ParentSensor.X; }
            set
            {
                this.SourceConnector.ParentSensor.X = value;
                OnPropertyChanged("StartX");
            }
        }

        public double StartY
        {
            get { return this.SourceConnector.ParentSensor.Y; }
            set
            {
                this.SourceConnector.ParentSensor.Y = value;
                OnPropertyChanged("StartY");
            }
        }

        /// <summary>
        /// Uses the destination connector's sensor in the same way, with the same need for
        /// DestConnector and its sensor to be set.
        /// </summary>
        public double EndX
        {
            get { return this.DestConnector.ParentSensor.X; }
            set
            {
                this.DestConnector.ParentSensor.X = value;
                OnPropertyChanged("EndX");
            }
        }

        public double EndY
        {
            get { return this.DestConnector.ParentSensor.Y; }
            set
            {
                this.DestConnector.ParentSensor.Y = value;
                OnPropertyChanged("EndY");
            }
        }

        private int zIndex = 0;
        public int ZIndex
        {
            get
            {
                return zIndex;
            }
            set
            {
                if (zIndex == value)
                    return;

                zIndex = value;
                OnPropertyChanged("ZIndex");
            }
        }

        private bool isSelected = false;
        /// <summary>
        /// Gets/sets whether or not this wire is selected.
        /// </summary>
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

        private bool show = true;
        public bool Show
        {
            get
            {
                return this.show;
            }
            set
            {
                if (this.show == value)
                    return;

                this.show = value;
                OnPropertyChanged("Show");
            }
        }

        #endregion

        #region Connections

        private ElementConnectorViewModel sourceConnector = null;
        public ElementConnectorViewModel SourceConnector
        {
            get { return sourceConnector; }
            // The order matters. Removing the wire from the old connector's collection makes that
            // connector unhook its ConnectionChanged handler. Only then is the field replaced and
            // the wire added to the new connector.
            set
            {
                if (sourceConnector == value)
                    return;

                // Remove us from any current source connections.
                if (sourceConnector != null)
                {
                    sourceConnector.AttachedConnections.Remove(this);
                    sourceConnector.HotspotUpdated -= SourceConnector_HotspotUpdated;
                }

                sourceConnector = value;

                // Add us to the new source connector, and update the point.
                if (sourceConnector != null)
                {
                    sourceConnector.AttachedConnections.Add(this);
                    sourceConnector.HotspotUpdated += SourceConnector_HotspotUpdated;
                    // Copying the hotspot right away recomputes Points. If the other end is not
                    // set yet, its hotspot is still the default point at 0,0.
                    SourceConnectorHotspot = sourceConnector.Hotspot;
                }

                OnPropertyChanged("SourceConnector");
                // Raised last, so the connectors that hear it already see this wire in its new
                // state when they refresh IsConnected.
                OnConnectionChanged();
            }
        }

        private ElementConnectorViewModel destConnector = null;
        public ElementConnectorViewModel DestConnector
        {
            get { return destConnector; }
            set
            {
                if (destConnector == value)
                    return;

                // Remove us from any current destination connections.
                if (destConnector != null)
                {
                    destConnector.AttachedConnections.Remove(this);
                    destConnector.HotspotUpdated -= DestConnector_HotspotUpdated;
                }

                destConnector = value;

                // Add us to the new dest connector, and update the point.
                if (destConnector != null)
                {
                    destConnector.AttachedConnections.Add(this);
                    destConnector.HotspotUpdated += DestConnector_HotspotUpdated;
                    DestConnectorHotspot = destConnector.Hotspot;
                }

                OnPropertyChanged("DestConnector");
                OnConnectionChanged();
            }
        }

        private Point sourceConnectorHotspot;
        public Point SourceConnectorHotspot
        {
            get { return sourceConnectorHotspot; }
            // Stores the assigned point moved 20 up and left, so (100,60) becomes (80,40). The
            // getter returns this shifted value, so reading and assigning it back moves it another
            // 20.
            set
            {
                this.sourceConnectorHotspot = new Point(value.X - 20, value.Y - 20);

                // Points is rebuilt on every assignment. UpdateWires does nothing until both
                // connectors are set.
                ComputeConnectionPoints();
                this.UpdateWires();
                OnPropertyChanged("SourceConnectorHotspot");
            }
        }

        private Point destConnectorHotspot;
        public Point DestConnectorHotspot
        {
            get { return destConnectorHotspot; }
            set
            {
                this.destConnectorHotspot = new Point(value.X - 20, value.Y - 20);

                ComputeConnectionPoints();
                this.UpdateWires();
                OnPropertyChanged("DestConnectorHotspot");
            }
        }

        #endregion

        #region Computed Properties

        private Size size = Size.Empty;
        /// <summary>
        /// Raises SizeChanged instead of a property change, and only when the value actually
        /// differs.
        /// </summary>
        public Size Size
        {
            get { return size; }
            set
            {
                if (size == value)
                    return;

                size = value;
                if (SizeChanged != null)
                    SizeChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> SizeChanged;

        private PointCollection points = null;
        /// <summary>
        /// Always replaced as a whole frozen collection rather than changed in place, so each
        /// rebuild raises one Points notification.
        /// </summary>
        public PointCollection Points
        {
            get { return points; }
            set
            {
                points = value;
                OnPropertyChanged("Points");
            }
        }

        #endregion

        #region Events

        private void OnConnectionChanged()
        {
            if (ConnectionChanged != null)
                ConnectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each connector this wire is attached to listens here to refresh its IsConnected and
        /// IsConnectionAttached.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionChanged;

        #endregion

        #region Construction

        /// <summary>
        /// Leaves both connectors null, so the coordinate pass-through properties cannot be used
        /// until the ends are assigned.
        /// </summary>
        public WireViewModel()
        {
        }

        public WireViewModel(SensorViewModel sensorNode1, SensorViewModel sensorNode2, WireType type)
        {
            // The "mmssf" format gives minutes, seconds and tenths of a second of the current
            // time.
            this.name = "Segment_" + DateTime.Now.ToString("mmssf");
            // Each end uses the sensor's first connector. The source is set before the
            // destination, so the first path is computed against a 0,0 destination and then
            // rebuilt.
            SourceConnector = sensorNode1.ElementConnectors[0];
            DestConnector = sensorNode2.ElementConnectors[0];
            Type = type;
        }
        #endregion

        #region WireType enum

        public enum WireType
        {
            WireOne,
            WireTwo,
            DataBus
        }

        #endregion

        #region Private Methods

        void SourceConnector_HotspotUpdated(object sender, EventArgs e)
        {
            // Re-reads the connector's current hotspot so that a moved connector drags this end of
            // the wire along.
            this.SourceConnectorHotspot = SourceConnector.Hotspot;
        }

        void DestConnector_HotspotUpdated(object sender, EventArgs e)
        {
            this.DestConnectorHotspot = DestConnector.Hotspot;
        }

        /// <summary>
        /// Builds a four-point path: source, two bends, destination. It turns first along the axis
        /// with the larger distance. For example, source (0,0) and destination (100,40) give deltaX
        /// 100 &gt; 40, so interimX = 50 and the path is (0,0), (50,0), (50,40), (100,40).
        /// </summary>
        private void ComputeConnectionPoints()
        {
            PointCollection pts = new PointCollection() { SourceConnectorHotspot };

            //
            // Compute the intermediate 'nodes' of this connection (where the connection turns 90 degrees.
            //
            double deltaX = Math.Abs(DestConnectorHotspot.X - SourceConnectorHotspot.X);
            double deltaY = Math.Abs(DestConnectorHotspot.Y - SourceConnectorHotspot.Y);

            // When deltaX equals deltaY, the else branch splits at the middle Y instead.
            if (deltaX > deltaY)
            {
                double interimX = SourceConnectorHotspot.X + (DestConnectorHotspot.X - SourceConnectorHotspot.X) / 2;
                pts.Add(new Point(interimX, SourceConnectorHotspot.Y));
                pts.Add(new Point(interimX, DestConnectorHotspot.Y));
            }
            else
            {
                double interimY = SourceConnectorHotspot.Y + (DestConnectorHotspot.Y - SourceConnectorHotspot.Y) / 2;
                pts.Add(new Point(SourceConnectorHotspot.X, interimY));
                pts.Add(new Point(DestConnectorHotspot.X, interimY));
            }

            pts.Add(DestConnectorHotspot);
            // Freezing makes the collection read-only before it is exposed through Points.
            pts.Freeze();

            this.Points = pts;
        }

        /// <summary>
        /// Draws two strokes parallel to the line from source hotspot to destination hotspot,
        /// offset 3 units to opposite sides. The direction comes from the hotspots, but the stroke
        /// ends sit at the sensors' X and Y.
        /// </summary>
        private void UpdateWires()
        {
            double length = 0;
            Vector vector = new Vector();
            if (this.sourceConnector != null && this.destConnector != null)
            {
                length = this.GetLength();
                vector = this.destConnectorHotspot - this.sourceConnectorHotspot;
                vector.Normalize();
                Matrix m = Matrix.Identity;
                Matrix m2 = Matrix.Identity;
                // Rotating the unit direction by +90 and -90 degrees gives the two perpendiculars.
                // For direction (1,0) they are (0,1) and (0,-1). So sensors at (10,10) and
                // (110,10) give Wire1 from (10,13) to (110,13) and Wire2 from (10,7) to (110,7).
                m.Rotate(90);
                m2.Rotate(-90);
                Vector wire2Side = vector * m2;
                Vector wire1Side = vector * m;

                this.Wire1Start = new Point(this.sourceConnector.ParentSensor.X, this.sourceConnector.ParentSensor.Y) + 3 * wire1Side;
                this.Wire1End = new Point(this.destConnector.ParentSensor.X, this.destConnector.ParentSensor.Y) + 3 * wire1Side;
                this.Wire2Start = new Point(this.sourceConnector.ParentSensor.X, this.sourceConnector.ParentSensor.Y) + 3 * wire2Side;
                this.Wire2End = new Point(this.destConnector.ParentSensor.X, this.destConnector.ParentSensor.Y) + 3 * wire2Side;
            }
        }
        #endregion

        /// <summary>
        /// The straight-line distance between the stored hotspots. Both are shifted by the same 20,
        /// so the shift cancels out: (0,0) to (30,40) gives 50.
        /// </summary>
        public double GetLength()
        {
            return Math.Sqrt(
                                (this.sourceConnectorHotspot.X - this.destConnectorHotspot.X) * (this.sourceConnectorHotspot.X - this.destConnectorHotspot.X) +
                                (this.sourceConnectorHotspot.Y - this.destConnectorHotspot.Y) * (this.sourceConnectorHotspot.Y - this.destConnectorHotspot.Y)
                            );
        }
    }
}
