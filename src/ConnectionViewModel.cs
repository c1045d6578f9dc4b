/*
 * Models one plan segment drawn between the first connectors of two nodes, such as a wall, window,
 * door, opening, IZ or intrusion path, together with its path points, door geometry and
 * sensor-icon positions. Assigning a connector adds this segment to that connector's
 * AttachedConnections and subscribes to its HotspotUpdated event. A moved hotspot then runs
 * through the matching hotspot setter, which rebuilds the elbowed path, then the door points for
 * door types, then the icon layout when an add-on or the IZ type is present. The Has* setters keep
 * addOnCount and rerun the icon layout. The door update reads both connectors' parent nodes, and
 * the icon layout reads the source connector's parent node.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using Utils;

namespace PlannerModel
{
    /// <summary>
    /// A UI-friendly wrapper for a Connection object.
    /// </summary>
    public class ConnectionViewModel : AbstractModelBase
    {
        /// <summary>
        /// Kind of segment. It selects the door geometry in the hotspot setters and
        /// UpdateDoorPoints, and an IZ doubles the icon spacing and gets its own icon at the
        /// middle.
        /// </summary>
        public enum ConnectionType { IntrusionPath, IZ, Wall, Window, DoorSingle, DoorDouble, Opening };
        /// <summary>
        /// Identifier built by the node constructor from the time of day plus a random draw; it
        /// stays 0 after the parameterless constructor.
        /// </summary>
        int segmentID;
        static readonly Random random = new Random();

        string name = string.Empty;
        string description = string.Empty;
        ConnectorViewModel sourceConnector = null;
        ConnectorViewModel destConnector = null;
        Point sourceConnectorHotspot;
        Point destConnectorHotspot;
        PointCollection points = null;
        bool isSelected = false;
        int zIndex = 0;
        Size size = Size.Empty;

        /// <summary>
        /// Angle in degrees by which the unit direction from startingPoint to endingPoint is turned
        /// to give the door leaf. It is 90 after the node constructor, 0 after the parameterless
        /// one, and negated by each mirrored call to UpdateDoorPoints.
        /// </summary>
        double vertAngle;
        int thickness;

        /// <summary>
        /// Door ends. An unmirrored UpdateDoorPoints copies them from the hotspots, and a mirrored
        /// one keeps them as they are.
        /// </summary>
        Point startingPoint;
        Point endingPoint;
        /// <summary>
        /// Unit vector from startingPoint to endingPoint after rotation by vertAngle; directionCopy
        /// holds it before rotation.
        /// </summary>
        Vector direction;
        Vector directionCopy;

        double mouseClickX;
        double mouseClickY;

        Point doorLineEnd;
        Point doorLineEnd2;
        Point control1;
        Point doubleDoorMiddle;

        /// <summary>
        /// Set by the Has* and hotspot setters and cleared together at the end of
        /// UpdateAddOnSensorsPosition.
        /// </summary>
        bool isAddingIcon = false;
        bool isRemovingIcon = false;
        bool isUpdatingIcons = false;
        /// <summary>
        /// Count of add-on sensors kept by the Has* setters: every assignment of true adds one and
        /// every assignment of false takes one away. The icon layout hides all add-on icons when
        /// the segment is shorter than this count times the icon spacing.
        /// </summary>
        int addOnCount = 0;

        double izIconPosX;
        double izIconPosY;
        double dtsIconPosX;
        double dtsIconPosY;
        double mgIconPosX;
        double mgIconPosY;
        double vibIconPosX;
        double vibIconPosY;

        Point iconLineEnd;
        /// <summary>
        /// Halfway point set by the icon layout; the VIB and IZ icons sit on it, with the DTS and
        /// MG icons one spacing either side.
        /// </summary>
        Point segmentMiddle;

        bool hasMG = false;
        bool hasDTS = false;
        bool hasVIB = false;
        bool hasIZ = false;

        /// <summary>
        /// Whether each icon is drawn. A Has flag that is true still shows as false when the icons
        /// do not fit on the segment.
        /// </summary>
        bool showMG = false;
        bool showDTS = false;
        bool showVIB = false;
        bool showIZ = false;

        ConnectionType type;

        /// <summary>
        /// Door leaf height and length in plan units. The door points extend DoorLength from the
        /// ends regardless of the segment's own length.
        /// </summary>
        int doorHeight = 16;
        int doorLength = 100;

        double detectionProb = 0.0;

        string doorType;
        string doorMaterial;
        string glassType;
        string windowType;
        string wallMaterial;

        /// <summary>
        /// Leaves both connectors null and Type at IntrusionPath, so a source connector with a
        /// parent node must be set before any Has* setter runs, because the icon layout reads it.
        /// </summary>
        public ConnectionViewModel(){}

        public ConnectionViewModel(NodeViewModel node1, NodeViewModel node2, ConnectionType type)
        {
            
            // Example: a Wall made at 14:05:09.123 is named Wall_05091, using minutes, seconds and
            // tenths of a second.
            this.name = type.ToString() + "_" + DateTime.Now.ToString("mmssf");
            // The connectors are assigned before Type, so their hotspot setters skip the door and
            // IZ updates. The source hotspot is set again once Type and the door angle are known.
            this.SourceConnector = node1.CombinedConnectors[0];
            this.DestConnector = node2.CombinedConnectors[0];
            this.Type = type;
            this.vertAngle = 90;
            // Assigning the same value again makes the now-known Type take effect: door types get
            // their door points, and an IZ gets its icon layout.
            this.SourceConnectorHotspot = this.SourceConnector.Hotspot;
            // These fields are written directly, so no change notification is raised, and for
            // doors they replace the ends UpdateDoorPoints just took from the hotspots; the door
            // points already computed stay as they were. Adding 20 undoes the 20 that
            // NodeViewModel(Point) subtracts, so a node made at (120, 80) gives (120, 80) here.
            this.startingPoint = new Point(this.SourceConnector.ParentNode.X + 20, this.SourceConnector.ParentNode.Y + 20);
            this.endingPoint = new Point(this.DestConnector.ParentNode.X + 20, this.DestConnector.ParentNode.Y + 20);

            // One generator serves all segments, so segments made in the same millisecond draw
            // different numbers. HHmmssfff parses to at most 235959999. At 14:05:09.123 it gives
            // 140509123.
            segmentID = Int32.Parse(DateTime.Now.ToString("HHmmssfff")) + random.Next();
        }

        /// <summary>
        /// The setter notifies even when the value is unchanged.
        /// </summary>
        public int SegmentID
        {
            get
            {
                return segmentID;
            }
            set
            {
                segmentID = value;
                OnPropertyChanged("SegmentID");
            }
        }

        /// <summary>
        /// Connection name.  
        /// This property will always return a non-null value.  The default value is empty string.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        public int Thickness
        {
            get
            {
                return this.thickness;
            }
            set
            {
                this.thickness = value;
                OnPropertyChanged("Thickness");
            }
        }

        public int AddOnCount
        {
            get
            {
                return this.addOnCount;
            }
            set
            {
                this.addOnCount = value;
                OnPropertyChanged("AddOnCount");
            }
        }

        /// <summary>
        /// Connection description.
        /// This property will always return a non-null value.  The default value is empty string.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                OnPropertyChanged("Description");
            }
        }

        public ConnectionType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
                OnPropertyChanged("Type");
            }
        }

        public string GlassType
        {
            get
            {
                return this.glassType;
            }
            set
            {
                this.glassType = value;
                OnPropertyChanged("GlassType");
            }
        }

        public string DoorType
        {
            get
            {
                return this.doorType;
            }
            set
            {
                this.doorType = value;
                OnPropertyChanged("DoorType");
            }
        }

        public string DoorMaterial
        {
            get
            {
                return this.doorMaterial;
            }
            set
            {
                this.doorMaterial = value;
                OnPropertyChanged("DoorMaterial");
            }
        }

        public string WindowType
        {
            get
            {
                return this.windowType;
            }
            set
            {
                this.windowType = value;
                OnPropertyChanged("WindowType");
            }
        }

        public string WallMaterial
        {
            get
            {
                return this.wallMaterial;
            }
            set
            {
                this.wallMaterial = value;
                OnPropertyChanged("WallMaterial");
            }
        }

        public double DetectionProb
        {
            get
            {
                return this.detectionProb;
            }
            set
            {
                // Equal values return early, so listeners hear only real changes.
                if (this.detectionProb == value)
                {
                    return;
                }
                else
                {
                    this.detectionProb = value;
                    OnPropertyChanged("DetectionProb");
                }
            }
        }

        public double MouseClickX
        {
            get
            {
                return this.mouseClickX;
            }
            set
            {
                this.mouseClickX = value;
                OnPropertyChanged("MouseClickX");
            }
        }

        public double MouseClickY
        {
            get
            {
                return this.mouseClickY;
            }
            set
            {
                this.mouseClickY = value;
                OnPropertyChanged("MouseClickY");
            }
        }

        public Point StartingPoint
        {
            get
            {
                return this.startingPoint;
            }
            set
            {
                this.startingPoint = value;
                OnPropertyChanged("StartingPoint");
            }
        }

        public Point EndingPoint
        {
            get
            {
                return this.endingPoint;
            }
            set
            {
                this.endingPoint = value;
                OnPropertyChanged("EndingPoint");
            }
        }

        public double VIBIconPosX
        {
            get
            {
                return this.vibIconPosX;
            }
            set
            {
                this.vibIconPosX = value;
                OnPropertyChanged("VIBIconPosX");
            }
        }

        public double VIBIconPosY
        {
            get
            {
                return this.vibIconPosY;
            }
            set
            {
                this.vibIconPosY = value;
                OnPropertyChanged("VIBIconPosY");
            }
        }

        public double IZIconPosX
        {
            get
            {
                return this.izIconPosX;
            }
            set
            {
                this.izIconPosX = value;
                OnPropertyChanged("IZIconPosX");
            }
        }

        public double IZIconPosY
        {
            get
            {
                return this.izIconPosY;
            }
            set
            {
                this.izIconPosY = value;
                OnPropertyChanged("IZIconPosY");
            }
        }

        public double DTSIconPosX
        {
            get
            {
                return this.dtsIconPosX;
            }
            set
            {
                this.dtsIconPosX = value;
                OnPropertyChanged("DTSIconPosX");
            }
        }

        public double DTSIconPosY
        {
            get
            {
                return this.dtsIconPosY;
            }
            set
            {
                this.dtsIconPosY = value;
                OnPropertyChanged("DTSIconPosY");
            }
        }

        public double MGIconPosX
        {
            get
            {
                return this.mgIconPosX;
            }
            set
            {
                this.mgIconPosX = value;
                OnPropertyChanged("MGIconPosX");
            }
        }

        public double MGIconPosY
        {
            get
            {
                return this.mgIconPosY;
            }
            set
            {
                this.mgIconPosY = value;
                OnPropertyChanged("MGIconPosY");
            }
        }

        public Point SegmentMiddle
        {
            get
            {
                return this.segmentMiddle;
            }
            set
            {
                this.segmentMiddle = value;
                OnPropertyChanged("SegmentMiddle");
            }
        }

        public Point IconLineEnd
        {
            get
            {
                return this.iconLineEnd;
            }
            set
            {
                this.iconLineEnd = value;
                OnPropertyChanged("IconLineEnd");
            }
        }

        public int DoorHeight
        {
            get
            {
                return this.doorHeight;
            }
            set
            {
                this.doorHeight = value;
                OnPropertyChanged("DoorHeight");
            }
        }

        public int DoorLength
        {
            get
            {
                return this.doorLength;
            }
            set
            {
                this.doorLength = value;
                OnPropertyChanged("DoorLength");
            }
        }

        /// <summary>
        /// Derived from DoorLength and raises no notification of its own; with the default length
        /// of 100 it returns 200.
        /// </summary>
        public int DoubleDoorLength
        {
            get
            {
                return this.doorLength * 2;
            }
        }

        public bool HasMG
        {
            get
            {
                return this.hasMG;
            }
            set
            {
                // Every assignment, even of the current value, moves addOnCount by one and reruns
                // the icon layout with the new flag already stored.
                this.hasMG = value;

                if (value)
                {
                    this.addOnCount++;
                    isAddingIcon = true;
                }
                else
                {
                    this.addOnCount--;
                    isRemovingIcon = true;
                }

                UpdateAddOnSensorsPosition(true, false, false);
                OnPropertyChanged("HasMG");
            }
        }

        public bool HasDTS
        {
            get
            {
                return this.hasDTS;
            }
            set
            {
                // Same counting and relayout as HasMG, applied to the DTS icon.
                this.hasDTS = value;
                if (value)
                {
                    this.addOnCount++;
                    isAddingIcon = value;
                }
                else
                {
                    this.addOnCount--;
                    isRemovingIcon = true;
                }
                
                UpdateAddOnSensorsPosition(false, true, false);
                OnPropertyChanged("HasDTS");
            }
        }

        public bool HasVIB
        {
            get
            {
                return this.hasVIB;
            }
            set
            {
                // Same counting and relayout as HasMG, applied to the VIB icon.
                this.hasVIB = value;
                if (value)
                {
                    this.addOnCount++;
                    isAddingIcon = true;
                }
                else
                {
                    this.addOnCount--;
                    isRemovingIcon = true;
                }
                
                UpdateAddOnSensorsPosition(false, false, true);
                OnPropertyChanged("HasVIB");
            }
        }

        public bool ShowMG
        {
            get
            {
                return this.showMG;
            }
            set
            {
                this.showMG = value;
                OnPropertyChanged("ShowMG");

            }
        }

        public bool ShowDTS
        {
            get
            {
                return this.showDTS;
            }
            set
            {
                this.showDTS = value;
                OnPropertyChanged("ShowDTS");
            }
        }

        public bool ShowVIB
        {
            get
            {
                return this.showVIB;
            }
            set
            {
                this.showVIB = value;
                OnPropertyChanged("ShowVIB");
            }
        }

        public bool ShowIZ
        {
            get
            {
                return this.showIZ;
            }
            set
            {
                this.showIZ = value;
                OnPropertyChanged("ShowIZ");
            }
        }

        /// <summary>
        /// Reads and writes the source node's coordinates directly, so setting these moves that
        /// node; the node's own setters keep its Location in step.
        /// </summary>
        public double StartX
        {
            get
            {
                return this.SourceConnector.ParentNode.X;
            }
            set
            {
                this.SourceConnector.ParentNode.X = value;
                OnPropertyChanged("StartX");
            }
        }
        public double StartY
        {
            get
            {
                return this.SourceConnector.ParentNode.Y;
            }
            set
            {
                this.SourceConnector.ParentNode.Y = value;
                OnPropertyChanged("StartY");
            }
        }

        /// <summary>
        /// Same as StartX and StartY, for the destination connector's node.
        /// </summary>
        public double EndX
        {
            get
            {
                return this.DestConnector.ParentNode.X;
            }
            set
            {
                this.DestConnector.ParentNode.X = value;
                OnPropertyChanged("EndX");
            }
        }
        public double EndY
        {
            get
            {
                return this.DestConnector.ParentNode.Y;
            }
            set
            {
                this.DestConnector.ParentNode.Y = value;
                OnPropertyChanged("EndY");
            }
        }


        public Point Control1
        {
            get
            {
                return this.control1;
            }
            set
            {
                this.control1 = value;
                OnPropertyChanged("Control1");
            }
        }

        public Point DoorLineEnd2
        {
            get
            {
                return this.doorLineEnd2;
            }
            set
            {
                this.doorLineEnd2 = value;
                OnPropertyChanged("DoorLineEnd2");
            }
        }

        public Point DoorLineEnd
        {
            get
            {
                return this.doorLineEnd;
            }
            set
            {
                this.doorLineEnd = value;
                OnPropertyChanged("DoorLineEnd");
            }
        }

        public Point DoubleDoorMiddle
        {
            get
            {
                return this.doubleDoorMiddle;
            }
            set
            {
                this.doubleDoorMiddle = value;
                OnPropertyChanged("DoubleDoorMiddle");
            }
        }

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
      
        /// <summary>
        /// Indicates whether the Connection is currently selected.  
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
        /// Gets/sets the source connector.  
        /// </summary>
		public ConnectorViewModel SourceConnector
		{
            get
			{
				return this.sourceConnector;
			}
            set
            {
                // Returning on the same connector stops it from being removed and added again.
                if (this.sourceConnector == value)
                {
					return;
                }
				// The old connector drops this segment and stops forwarding hotspot moves.
				// Removing it from the list also unhooks that connector from ConnectionChanged, so
				// it does not hear the notification raised at the end of this setter.
				if (this.sourceConnector != null)
				{
                    this.sourceConnector.AttachedConnections.Remove(this);
					// A new delegate for the same instance method removes the one added earlier,
					// because delegates compare equal by target and method.
					this.sourceConnector.HotspotUpdated -= new EventHandler<EventArgs>(SourceConnector_HotspotUpdated);
				}

				this.sourceConnector = value;

				if (this.sourceConnector != null)
				{
					// Adding to the list makes the connector hook ConnectionChanged, and copying
					// the hotspot rebuilds the path at once. When the value is null, the hotspot
					// and Points keep their last values.
					this.sourceConnector.AttachedConnections.Add(this);
					this.sourceConnector.HotspotUpdated += new EventHandler<EventArgs>(SourceConnector_HotspotUpdated);
					this.SourceConnectorHotspot = this.sourceConnector.Hotspot;
                }

                OnPropertyChanged("SourceConnector");
                // Lets the connectors that now list this segment refresh IsConnected and
                // IsConnectionAttached.
                OnConnectionChanged();
            }
		}

        /// <summary>
        /// Gets/sets the destination connector
        /// </summary>
        public ConnectorViewModel DestConnector
        {
            get
			{
                return this.destConnector;
            }
            set
            {
                if (this.destConnector == value)
                {
                    return;
                }

                // Mirrors the SourceConnector setter for the destination end.
                if (this.destConnector != null)
				{
					this.destConnector.AttachedConnections.Remove(this);
					this.destConnector.HotspotUpdated -= new EventHandler<EventArgs>(DestConnector_HotspotUpdated);
                }

                this.destConnector = value;

                if (this.destConnector != null)
				{
					this.destConnector.AttachedConnections.Add(this);
					this.destConnector.HotspotUpdated += new EventHandler<EventArgs>(DestConnector_HotspotUpdated);
					this.DestConnectorHotspot = this.destConnector.Hotspot;
				}

                OnPropertyChanged("DestConnector");
                OnConnectionChanged();
            }
        }

        public Point SourceConnectorHotspot
		{
            get
            {
                return this.sourceConnectorHotspot;
            }
			set
			{
                // The value is stored before ComputeConnectionPoints runs, because that method
                // reads it back through the property.
                this.sourceConnectorHotspot = value;
                this.ComputeConnectionPoints();

                // UpdateDoorPoints reads DestConnector's parent node, so a door type needs both
                // connectors set at this point.
                if (type == ConnectionType.DoorSingle || type == ConnectionType.DoorDouble)
                    this.UpdateDoorPoints();

                isUpdatingIcons = true;
                if (hasDTS || hasMG || hasVIB || type == ConnectionType.IZ)
                    this.UpdateAddOnSensorsPosition();

                OnPropertyChanged("SourceConnectorHotspot");
            }
		}

        public Point DestConnectorHotspot
        {
            get
            {
                return this.destConnectorHotspot;
            }
            set
            {
                // Same steps and order as SourceConnectorHotspot.
                this.destConnectorHotspot = value;
                this.ComputeConnectionPoints();

                if (type == ConnectionType.DoorSingle || type == ConnectionType.DoorDouble)
                    this.UpdateDoorPoints();

                isUpdatingIcons = true;
                if (hasDTS || hasMG || hasVIB || type == ConnectionType.IZ)
                    this.UpdateAddOnSensorsPosition();
                
                OnPropertyChanged("DestConnectorHotspot");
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
        /// Gets a collection of points describing the connection's path.  
        /// </summary>
        public PointCollection Points
        {
            get
            {
                return this.points;
			}

            set
            {
                this.points = value;
                OnPropertyChanged("Points");
			}
        }

        /// <summary>
        /// Raised whenever either the source or destination connector is changed.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionChanged;

        void OnConnectionChanged()
		{
            if (this.ConnectionChanged != null)
            {
                this.ConnectionChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Called when the the source connector raises the HotspotUpdated event.
        /// </summary>
        void SourceConnector_HotspotUpdated(object sender, EventArgs e)
        {
            // Copying through the property reruns the path, door and icon updates.
            this.SourceConnectorHotspot = this.SourceConnector.Hotspot;
        }

        /// <summary>
        /// Called when the the dest connector raises the HotspotUpdated event.
        /// </summary>
        void DestConnector_HotspotUpdated(object sender, EventArgs e)
        {
            this.DestConnectorHotspot = this.DestConnector.Hotspot;
        }
        
        /// <summary>
        /// Updates the visual path of the connection based on the source/dest connectors' hotspots.
        /// </summary>
		void ComputeConnectionPoints()
		{
            // Builds a four-point elbowed path: source, two bends on the halfway line, then
            // destination. Example: source (0, 0) and destination (100, 40) give deltaX 100 and
            // deltaY 40, so middleX is 50 and the points are (0, 0), (50, 0), (50, 40), (100, 40).
            PointCollection tempPoints = new PointCollection
			{
				this.SourceConnectorHotspot
			};

            double deltaX = Math.Abs(this.DestConnectorHotspot.X - this.SourceConnectorHotspot.X);
            double deltaY = Math.Abs(this.DestConnectorHotspot.Y - this.SourceConnectorHotspot.Y);

            // A tie, such as equal spans or coincident hotspots, takes the vertical-first branch.
            if (deltaX > deltaY)
            {
                double middleX = this.SourceConnectorHotspot.X + ((this.DestConnectorHotspot.X - this.SourceConnectorHotspot.X) / 2);
                tempPoints.Add(new Point(middleX, this.SourceConnectorHotspot.Y));
                tempPoints.Add(new Point(middleX, this.DestConnectorHotspot.Y));
            }
            else
            {
                double middleY = this.SourceConnectorHotspot.Y + ((this.DestConnectorHotspot.Y - this.SourceConnectorHotspot.Y) / 2);
                tempPoints.Add(new Point(this.SourceConnectorHotspot.X, middleY));
                tempPoints.Add(new Point(this.DestConnectorHotspot.X, middleY));
            }

			tempPoints.Add(this.DestConnectorHotspot);

            // Freezing makes the collection read-only, so any change must build and assign a new
            // collection, as this method does.
            tempPoints.Freeze();

            this.Points = tempPoints;

        }

        /// <summary>
        /// Lays out the sensor icons and decides which fit. Spacing is 25, or 50 for an IZ. The
        /// length comes from the hotspots but the direction from the node locations, so the middle
        /// lies on the node-to-node line at half the hotspot distance. Example: a wall with nodes
        /// at (0, 0) and (100, 0) and hotspots 100 apart gives middle (50, 0), DTS (25, 0), MG (75,
        /// 0) and VIB (50, 0). Two add-ons show because 100 is at least 2 × 25.
        /// </summary>
        void UpdateAddOnSensorsPosition(bool optMG = false, bool optDTS = false, bool optVIB = false)
        {
            int offset = 25;
            if (type == ConnectionType.IZ)
                offset = 2 * offset;

            double length = 0;
            Vector dir = new Vector();
            // With either connector missing, length stays 0 and dir stays the zero vector, yet the
            // source connector's parent node is still read below.
            if (sourceConnector != null && destConnector != null) {
                length = GetLength();
                dir = destConnector.ParentNode.Location - sourceConnector.ParentNode.Location;
            }

            dir.Normalize();

            this.SegmentMiddle = this.sourceConnector.ParentNode.Location + length / 2 * dir;
            // DTS sits one spacing back toward the source and MG one spacing on toward the
            // destination.
            Point dtsLocation = this.segmentMiddle - offset * dir;
            Point mgLocation = this.segmentMiddle + offset * dir;

            // Only sensors that are present get new positions. An absent one keeps its old
            // position, and its Show flag goes false below.
            if (hasDTS)
            {
                DTSIconPosX = dtsLocation.X;
                DTSIconPosY = dtsLocation.Y;
            }

            if (hasMG)
            {
                MGIconPosX = mgLocation.X;
                MGIconPosY = mgLocation.Y;
            }

            if (hasVIB)
            {
                VIBIconPosX = this.segmentMiddle.X;
                VIBIconPosY = this.segmentMiddle.Y;
            }
            
            if (type == ConnectionType.IZ) {
                IZIconPosX = this.segmentMiddle.X;
                IZIconPosY = this.segmentMiddle.Y;
            }

            // The IZ icon needs at least the IZ spacing of 50: a 40-long IZ hides it, and a
            // 60-long one shows it.
            if (type == ConnectionType.IZ) {
                if (length < offset)
                {
                    ShowIZ = false;
                }
                else
                    ShowIZ = true;
            }

            // Add-on icons show all together or not at all. Three add-ons on a wall need a length
            // of 75 or more.
            if (length < addOnCount * offset) {
                ShowDTS = false;
                ShowMG = false;
                ShowVIB = false;
            }
            else {
                ShowDTS = hasDTS;
                ShowMG = hasMG;
                ShowVIB = hasVIB;
            }
            isAddingIcon = false;
            isRemovingIcon = false;
            isUpdatingIcons = false;
        }

        /// <summary>
        /// Computes the door leaf and arc points. Without mirror flags it takes the ends from the
        /// hotspots. With either flag it keeps the current ends and negates vertAngle, flipping the
        /// leaf to the other side; both flags together negate it only once. Example: start (0, 0),
        /// end (200, 0), vertAngle 90 and DoorLength 100 turn the direction into (0, 1), so
        /// DoorLineEnd is (0, 100). A double door gets DoubleDoorMiddle (100, 0), DoorLineEnd2
        /// (200, 100) and Control1 (100, 100); a single door gets Control1 (200, 100).
        /// </summary>
        public void UpdateDoorPoints(bool optHorMir = false, bool optVertMir = false) {

            if (!optHorMir && !optVertMir) {
                StartingPoint = sourceConnectorHotspot;
                EndingPoint = destConnectorHotspot;
            }

            direction = endingPoint - startingPoint;
        

            if (optVertMir || optHorMir) {
                this.vertAngle = -vertAngle;
            }

            Matrix rotationMatrix = Matrix.Identity;
            // Matrix.Rotate takes degrees, and multiplying a Vector by the matrix applies only the
            // rotation, with no translation.
            rotationMatrix.Rotate(this.vertAngle);

            // Normalizing before rotation puts each door point exactly DoorLength from its base
            // point; the unrotated copy places the double door's middle along the segment.
            direction.Normalize();
            directionCopy = direction;
            direction = direction * rotationMatrix;

            
            DoorLineEnd = startingPoint + DoorLength * direction;
            

            if (Type == ConnectionType.DoorDouble)
            {
                DoubleDoorMiddle = startingPoint + DoorLength * directionCopy;
                DoorLineEnd2 = endingPoint + DoorLength * direction;
                Control1 = doubleDoorMiddle + DoorLength * direction;
            }

            else
            {
                Control1 = endingPoint + DoorLength * direction;
            }
            // Each node records the other's location, so both connectors and their parent nodes
            // must be set.
            this.SourceConnector.ParentNode.PairedNodeLocation = this.DestConnector.ParentNode.Location;
            this.DestConnector.ParentNode.PairedNodeLocation = this.SourceConnector.ParentNode.Location;
        }

        /// <summary>
        /// Straight-line distance between the two hotspots, not the node locations: (0, 0) to (30,
        /// 40) gives 50.
        /// </summary>
        public double GetLength()
        {
            return Math.Sqrt((sourceConnectorHotspot.X - destConnectorHotspot.X) * (sourceConnectorHotspot.X - destConnectorHotspot.X) +
                    (sourceConnectorHotspot.Y - destConnectorHotspot.Y) * (sourceConnectorHotspot.Y - destConnectorHotspot.Y));
        }
    }
}
