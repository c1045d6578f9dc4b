/*
 * View model for one sensor on a plan. It holds position, type, orientation and detection
 * settings, and raises property-change notifications for binding. Changes to Range, and to X, Y,
 * Rotation or Spread while the sensor has a diagram, rebuild the detection wedge both as path
 * markup in DiagramData and as a point list in PolygonPoints. CalculateClipRegion takes a plan,
 * casts rays against its wall segments and writes an outline to DiagramClipData. Connectors live
 * in a lazily created collection whose add and remove handlers set each connector's parent and
 * type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Utils;

namespace PlannerModel
{ 
    public class SensorViewModel : AbstractModelBase
    {
        /// <summary>
        /// At construction the field is still null, so the getter creates the collection and its
        /// handlers, and the added Com1 connector gets this sensor as parent.
        /// </summary>
        public SensorViewModel()
        {
            // Empty connector if ctor began
            if (elementConnectors == null)
                ElementConnectors.Add(new ElementConnectorViewModel("Com1"));
        }



        /// <summary>
        /// The name uses minutes, seconds and tenths of the current time, e.g. 04:12.3 past the
        /// hour gives Sensor_04123. X and Y go through their setters, which also copy into
        /// location; hasDiagram is still false, so they rebuild nothing.
        /// </summary>
        public SensorViewModel(Point sensorLocation)
        {   //Create new sensor on place determined in ctor (mouse down on planViewModel)
            name = "Sensor_" + DateTime.Now.ToString("mmssf");
            this.X = sensorLocation.X;
            this.Y = sensorLocation.Y;

            // Uses the defaults range 100, rotation 0 and spread 20, so DiagramData becomes M0,0
            // L-17.4,-98.5 A100,100 0 0 1 17.4,-98.5 z.
            CalculateDiagramPolygonPoints();
            this.polygonPoints.Add(new Point(0,0));

            if (elementConnectors == null)
                ElementConnectors.Add(new ElementConnectorViewModel("Com1"));

            // One generator serves all sensors, so sensors made in the same millisecond draw
            // different numbers.
            // "HHmmssfff" can reach 235959999, which fits in an int; adding random.Next() can
            // overflow and wrap to a negative value without an exception in the default unchecked
            // context.
            this.sensorID = int.Parse(DateTime.Now.ToString("HHmmssfff")) + random.Next();
        }

        
        
        /// <summary>
        /// Only PIR, PIRS and PIRMW get a detection diagram from the Type setter; Asset also loses
        /// its connectors.
        /// </summary>
        public enum SensorType {
            Empty, WireNode, PIR, PIRS, PIRMW, GH, PH, SS, SE, SB, SGO, SGOA, US, KL, Asset
        }

        /// <summary>
        /// Pairs types with display labels for a selection list, in display order rather than enum
        /// order; WireNode and Asset have no entry. Being static, the same array is returned by
        /// every sensor.
        /// </summary>
        static readonly KeyValuePair<SensorViewModel.SensorType, string>[] sensorKeyList =
        {
            new KeyValuePair<SensorType, string>(SensorType.Empty, "Vyberte..."),
            new KeyValuePair<SensorType, string>(SensorType.PIR, "Pasivní infradetektor"),
            new KeyValuePair<SensorType, string>(SensorType.PIRS, "Pasivní infradetektor stropní"),
            new KeyValuePair<SensorType, string>(SensorType.PIRMW, "Duální detektor (PIR/MW)"),
            new KeyValuePair<SensorType, string>(SensorType.GH, "Hlásič úniku plynu"),
            new KeyValuePair<SensorType, string>(SensorType.PH, "Hlásič požáru"),
            new KeyValuePair<SensorType, string>(SensorType.SS, "Siréna vnitřní"),
            new KeyValuePair<SensorType, string>(SensorType.SE, "Siréna vnější + blikač"),
            new KeyValuePair<SensorType, string>(SensorType.SB, "Siréna vnější"),
            new KeyValuePair<SensorType, string>(SensorType.US, "Ústředna EZS"),
            new KeyValuePair<SensorType, string>(SensorType.KL, "Ovladač EZS"),
            new KeyValuePair<SensorType, string>(SensorType.SGO, "Signalizace optická"),
            new KeyValuePair<SensorType, string>(SensorType.SGOA, "Signalizace optická a akustická")
        };
        public KeyValuePair<SensorViewModel.SensorType, string>[] SensorKeyList {
            get { return 
                sensorKeyList; }
        }

        Geometry diagramX;
        public Geometry DiagramX
        {
            get { return diagramX; }
            set {
                diagramX = value;
                OnPropertyChanged("DiagramX");
            }
        }

        string name = String.Empty;

        string description;
        public string Description
        {
            get { return description; }
            set {
                if (description == value) return;
                description = value;
                OnPropertyChanged("Description");
            }
        }
        double detectionProb = 0;
        public double DetectionProb
        {
            get { return detectionProb; }
            set {
                if (detectionProb == value) return;
                detectionProb = value;
                OnPropertyChanged("DetectionProb");
            }
        }

        double x = 0;
        double y = 0;

        int connectionsCapacity = 0;
       
        int sensorID;
        static readonly Random random = new Random();
        public int SensorID {
            get { return sensorID; }
            set {
                if (sensorID == value) return;
                sensorID = value;
                OnPropertyChanged("SensorID");
            }
        }

        SensorType type;
        public SensorType Type {
            get { return type; }
            set {
                if (type == value) return;
                // HasDiagram and ShowDiagrams change before type is stored, so their listeners
                // still read the old Type.
                if (value == SensorType.Asset)
                {
                    HasDiagram = false;
                    ShowDiagrams = false;
                    //Disconnect Connectors from sensor
                    if (elementConnectors != null)
                        elementConnectors.Clear();
                }
                else if (value == SensorType.Empty || value == SensorType.WireNode || value == SensorType.GH || value == SensorType.PH || value == SensorType.SS || value == SensorType.SE || value == SensorType.SB || value == SensorType.SGO || value == SensorType.SGOA || value == SensorType.KL || value == SensorType.US)
                {
                    HasDiagram = false;
                    ShowDiagrams = false;
                }
                else
                {
                    // Reached only for PIR, PIRS and PIRMW. Turning HasDiagram on does not rebuild
                    // the geometry by itself; that waits for the next change of position,
                    // Rotation, Spread or Range.
                    HasDiagram = true;
                    ShowDiagrams = true;
                    // HasDiagram is already true here, so the Spread setter rebuilds the geometry,
                    // unless spread was already 360. PIR and PIRMW keep their current spread.
                    if (value == SensorType.PIRS) Spread = 360;
                }

                // Every type change replaces the name, including one set by hand; e.g. PIR at
                // 04:12.3 past the hour gives PIR_04123.
                Name = value.ToString() + "_" + DateTime.Now.ToString("mmssf");

                type = value;
                OnPropertyChanged("Type");
            }
        }
        float rotation;
        public float Rotation {
            get { return rotation; }
            set {
                if (rotation == value) return;
                rotation = value;
                // While HasDiagram is false, DiagramData and PolygonPoints keep their last
                // computed values.
                if (hasDiagram) CalculateDiagramPolygonPoints();
                OnPropertyChanged("Rotation");
            }
        }
        double spread = 20;
        public double Spread {
            get { return spread; }
            set {
                if (spread == value) return;
                spread = value;
                if (hasDiagram) CalculateDiagramPolygonPoints();
                OnPropertyChanged("Spread");
            }
        }
        double range = 100;
        public double Range {
            get { return range; }
            set {
                if (range == value) return;
                range = value;
                // Unlike the other geometry setters, this rebuilds even when the sensor has no
                // diagram.
                CalculateDiagramPolygonPoints();
                OnPropertyChanged("Range");
            }
        }
        public string Name {
            get { return name; }
            set {
                if (name == value) return;
                name = value;
                OnPropertyChanged("Name");
            }
        }

        bool isSelected = false;
        public bool IsSelected {
            get { return isSelected; }
            set {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        bool showWireNode = true;
        public bool ShowWireNode
        {
            get { return showWireNode; }
            set
            {
                if (showWireNode == value) return;
                showWireNode = value;
                OnPropertyChanged("ShowWireNode");
            }
        }

        bool hasDiagram = false;
        public bool HasDiagram {
            get { return hasDiagram; }
            set {
                if (hasDiagram == value) return;
                hasDiagram = value;
                OnPropertyChanged("HasDiagram");
            }
        }
        bool showDiagrams = false;
        public bool ShowDiagrams {
            get { return showDiagrams; }
            set {
                if (showDiagrams == value) return;
                showDiagrams = value;
                OnPropertyChanged("ShowDiagrams");
            }
        }
        public double X {
            get { return x; }
            set {
                if (x == value) return;
                x = value;
                // location mirrors x and y, although the Location getter builds its Point from X
                // and Y.
                location.X = value;
                if (hasDiagram) CalculateDiagramPolygonPoints();
                OnPropertyChanged("X");
            }
        }
        public double Y {
            get { return y; }
            set {
                if (y == value) return;
                y = value;
                location.Y = value;
                if (hasDiagram) CalculateDiagramPolygonPoints();
                OnPropertyChanged("Y");
            }
        }
        Point location; 
        /// <summary>
        /// Goes through X and Y, so one assignment raises X, Y and Location notifications and, with
        /// a diagram, rebuilds the geometry twice.
        /// </summary>
        public Point Location {
            get {
                return new Point(X, Y); }
            set {
                location = value;
                X = value.X;
                Y = value.Y;
                OnPropertyChanged("Location");
            }
        }


        int zIndex = 0;
        public int ZIndex {
            get { return zIndex; }
            set {
                if (zIndex == value) return;
                zIndex = value;
                OnPropertyChanged("ZIndex");
            }
        }

        /// <summary>
        /// Holds the wedge outline in plan coordinates: the sensor position, then points along the
        /// arc. CalculateDiagramPolygonPoints clears and refills this same list without raising
        /// PolygonPoints.
        /// </summary>
        List<Point> polygonPoints = new List<Point>();

        public List<Point> PolygonPoints
        {
            get { return polygonPoints; }
            set
            {
                polygonPoints = value;
                OnPropertyChanged("PolygonPoints");
            }
        }

        /// <summary>
        /// Wedge markup relative to the sensor at 0,0; keeps its initial text until
        /// CalculateDiagramPolygonPoints first runs.
        /// </summary>
        string diagramData = "Empty";
        public string DiagramData
        {
            get { return diagramData; }
            set {
                diagramData = value;
                OnPropertyChanged("DiagramData");
            }
        }
        string diagramClipData = "Empty";
        public string DiagramClipData {
            get { return diagramClipData; }
            set {
                diagramClipData = value;
                OnPropertyChanged("DiagramClipData");
            }
        }

        /// <summary>
        /// Changes raise SizeChanged rather than a property notification.
        /// </summary>
        Size size = Size.Empty;
        public Size Size {
            get { return size; }
            set {
                if (size == value)
                    return;

                size = value;

                if (SizeChanged != null)
                {
                    SizeChanged(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler<EventArgs> SizeChanged;


        private ImpObservableCollection<ElementConnectorViewModel> elementConnectors = null;
        public ImpObservableCollection<ElementConnectorViewModel> ElementConnectors {
            get {
                // The handlers are subscribed once, on creation, so additions and removals through
                // this property reach ElementConnectors_ItemsAdded and
                // ElementConnectors_ItemsRemoved.
                if (elementConnectors == null) {
                    elementConnectors = new ImpObservableCollection<ElementConnectorViewModel>();
                    elementConnectors.ItemsAdded += this.ElementConnectors_ItemsAdded;
                    elementConnectors.ItemsRemoved += this.ElementConnectors_ItemsRemoved;
                }
                return elementConnectors;
            }
        }
        public ICollection<WireViewModel> AttachedConnections {
            get {
                // A new list on every read; a wire attached to two connectors of this sensor
                // appears twice, and editing the list leaves the connectors unchanged.
                List<WireViewModel> wires = new List<WireViewModel>();
                foreach (var connector in ElementConnectors){
                    wires.AddRange(connector.AttachedConnections);
                }
                return wires;
            }
        }
        void ElementConnectors_ItemsAdded(object sender, CollectionItemsChangedEventArgs e){
            foreach (ElementConnectorViewModel connector in e.Items) {
                connector.ParentSensor = this;
                connector.Type = ConnectorType.Combined;
            }
        }
        void ElementConnectors_ItemsRemoved(object sender, CollectionItemsChangedEventArgs e) {
            foreach (ElementConnectorViewModel connector in e.Items) {
                connector.ParentSensor = null;
                connector.Type = ConnectorType.Undefined;
            }
        }
        /// <summary>
        /// Angles are in degrees, clockwise from straight up with y growing downwards, so direction
        /// a is (sin a, -cos a). DiagramData moves to the sensor, draws a line to the start edge
        /// and an arc of radius range to the end edge, then closes.
        /// </summary>
        void CalculateDiagramPolygonPoints() {
            double arcSpread = spread; // angle spread of beam
            double endX, endY;
            double startX = 0, startY = 0;

            // A full-turn arc would start and end at the same point, and an arc with identical end
            // points is not drawn, so the spread stops just short of 360.
            if (spread >= 360) //beam is 360 degree
                arcSpread = 359.9; //but stil beam is not "filled space"

            // Start edge at rotation - arcSpread/2; e.g. range 100, rotation 0, spread 20 gives
            // (-17.4, -98.5).
            startX = range * Math.Sin(((rotation - (arcSpread / 2)) * (Math.PI / 180)));
            startY = -(range * Math.Cos(((rotation - (arcSpread / 2)) * (Math.PI / 180))));
           
            // End edge at rotation + arcSpread/2; with range 100, rotation 0 and spread 20 this is
            // (17.4, -98.5).
            endX = range * Math.Sin(((arcSpread / 2 + rotation) * (Math.PI / 180)));
            endY = -(range * Math.Cos((arcSpread / 2 + rotation) * (Math.PI / 180)));

            endX = Math.Round(endX, 1);
            endY = Math.Round(endY, 1);
            startX = Math.Round(startX, 1);
            startY = Math.Round(startY, 1);

            // InvariantCulture keeps the decimal separator a dot in every locale, so the path text
            // parses.
            string endXText = endX.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string endYText = endY.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string startXText = startX.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string startYText = startY.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string radiusText = range.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string path1 = "M0,0 ";                         
            string path2 = "L" + startXText + "," + startYText + " ";     
            string path3 = "A" + radiusText + "," + radiusText + " ";
            // Fills the arc's x-axis rotation slot; with equal radii it does not change the arc's
            // shape.
            string rotationText = rotation.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string largeArcFlag;
            // Follows spread, not arcSpread: from 180 up the arc must take the longer way, e.g.
            // spread 270 needs the 270 degree arc. Sweep 1 draws clockwise from start edge to end
            // edge.
            if (spread >= 180) { largeArcFlag = " 1"; } else { largeArcFlag = " 0"; }
            string sweepFlag = " 1 ";
            string endPointText = endXText + "," + endYText + " ";
            
            DiagramData = path1 + path2 + path3 + rotationText + largeArcFlag + sweepFlag + endPointText + "z";
            
            
            //Calculte PolygonPoints
            if (spread != 0)
            {
                // With spread 0 this block is skipped and the previous points remain.
                polygonPoints.Clear();
                // 360 / stepCount is integer division, so each step turns 8 degrees.
                int stepCount = 45;
                Matrix m = Matrix.Identity;
                Point center = new Point(x, y);
                // Base point range above the centre, so 0 degrees points up on screen, as in
                // DiagramData; only the direction of this vector is used, after normalising.
                Point dp = new Point(center.X, center.Y - range);
                Vector v = dp - center;
                v.Normalize();
                // Turns the upward unit vector to the start edge, rotation - spread/2; WPF's
                // Matrix.Rotate then gives (sin a, -cos a), matching DiagramData.
                m.Rotate(rotation - (spread / 2));
                v *= m;
                m = Matrix.Identity;
                m.Rotate(360 / stepCount);                
               
                //origin
                polygonPoints.Add(center);
                
                // The vector turns before each point is added, so with rotation 0 and spread 20, i
                // runs 0, 8, 16 and points land at -2, 6 and 14 degrees, range away. Spread 360
                // adds 45 arc points.
                for (int i = 0; i < spread; i += 360 / stepCount)
                {
                    v *= m;                    
                    Point p = center + (range * v);
                    polygonPoints.Add(p);
                }
                 
            }
        }

        /// <summary>
        /// Builds an outline of what the sensor reaches before walls: twelve rays, 30 degrees
        /// apart, each advancing in steps of 4 up to range. Rotation and spread are not used, so
        /// the outline spans the full circle.
        /// </summary>
        public void CalculateClipRegion(PlanViewModel plan) {
           
           List<Point> clippedCoords = new List<Point>();
           Point s = Location;
            
            int angle = 30;

            //Set distance for sensor ray
            for (int j = 0; j < 12; j++) //12 x 30 = 360 rotate ray about sensor
            {
                Point rayEnd = new Point();
                bool wallHit = false;
                // (0, -8) normalised to (0, -1), straight up; rotating by 30 * j turns it
                // clockwise, so ray 3 points right.
                var dir = s - new Point(s.X, s.Y + 8); //base direction of sensorRay = 0, but should be rotated relative to sensorRange
                dir.Normalize();
                Matrix m = Matrix.Identity;
                m.Rotate(angle * j);
                dir *= m;

                // With range 100 the tested ends lie at 1, 5, ..., 97. The first end whose segment
                // from the sensor crosses a wall is kept, so it may lie up to 4 units past that
                // wall.
                for (int distance = 1; distance <= range; distance += 4)
                {
                    rayEnd = s + (distance * dir);
                    
                    foreach (ConnectionViewModel conn in plan.WallSegments)
                    {
                        // Segments of these three types do not block rays.
                        if (conn.Type == ConnectionViewModel.ConnectionType.IZ || conn.Type == ConnectionViewModel.ConnectionType.Opening || conn.Type == ConnectionViewModel.ConnectionType.IntrusionPath)
                            continue;
                        if (GeometryIntersection.IntersectionOf(new Line(s, rayEnd), new Line(conn.SourceConnectorHotspot, conn.DestConnectorHotspot)) == Intersection.Intersecting)
                        { //store relativeCoordinates
                            clippedCoords.Add(rayEnd); //broke loop                        
                            wallHit = true;
                            break;
                        }
                    }

                    if (wallHit)
                    {
                        break;
                    }
                }// end loop for
                // Each ray adds at most one point, so j points after j rays means this ray hit
                // nothing; its point goes to range + 10, e.g. (0, -110) for ray 0 with range 100.
                if (clippedCoords.Count == j) //no obstruction detected
                {
                    rayEnd = s + (range + 10) * dir;
                    clippedCoords.Add(rayEnd);
                }
            } //end loop for
           
            List<Point> clipped = new List<Point>();
            //normalize clippedCoords to 0,0         
            foreach (Point p in clippedCoords)
            {              
                // Relative to the sensor, matching DiagramData's origin at 0,0.
                clipped.Add(new Point(p.X - s.X, p.Y - s.Y));
            }         
                       
            string start = "M" ; //Frist point of polygon               
            string outPath = start;
            
            // The int cast truncates toward zero, e.g. -17.9 becomes -17. Points are joined by L
            // and the last closes with Z; with no walls and range 100 the path starts M0,-110
            // L55,-95 L.
            for (int i = 0; i < clipped.Count; i++)
            {
                if (i == clipped.Count - 1)
                {
                    string output = ((int)clipped[i].X).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ((int)clipped[i].Y).ToString(System.Globalization.CultureInfo.InvariantCulture) + " Z";
                    outPath += output;
                }
                else
                {
                    string output = ((int)clipped[i].X).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ((int)clipped[i].Y).ToString(System.Globalization.CultureInfo.InvariantCulture) + " L";
                    outPath += output;
                }
            }

            DiagramClipData = outPath;
        }
    }
}
