using System;
using System.Windows;

namespace PlannerModel.Example
{
    /// <summary>
    /// Builds a small plan the way the planner's views join the view models, and prints what they
    /// compute. Needs WPF (Windows, .NET Framework 4.8).
    /// </summary>
    static class Program
    {
        static void Main()
        {
            PlanViewModel plan = new PlanViewModel();

            // Four clicks at the corners of a 300 by 100 room. The view draws a node as a 40 by 40
            // item at X, Y, so each connector's hotspot is the node's centre, the clicked point.
            Point[] clicks = { new Point(100, 100), new Point(400, 100), new Point(400, 200), new Point(100, 200) };
            foreach (Point click in clicks)
            {
                NodeViewModel node = new NodeViewModel(click);
                plan.Nodes.Add(node);
                node.CombinedConnectors[0].Hotspot = new Point(node.X + 20, node.Y + 20);
            }

            // Three walls and a single door on the right side.
            plan.WallSegments.Add(new ConnectionViewModel(plan.Nodes[0], plan.Nodes[1], ConnectionViewModel.ConnectionType.Wall));
            ConnectionViewModel door = new ConnectionViewModel(plan.Nodes[1], plan.Nodes[2], ConnectionViewModel.ConnectionType.DoorSingle);
            plan.WallSegments.Add(door);
            plan.WallSegments.Add(new ConnectionViewModel(plan.Nodes[2], plan.Nodes[3], ConnectionViewModel.ConnectionType.Wall));
            plan.WallSegments.Add(new ConnectionViewModel(plan.Nodes[3], plan.Nodes[0], ConnectionViewModel.ConnectionType.Wall));

            // A magnetic contact on the top wall.
            ConnectionViewModel topWall = plan.WallSegments[0];
            topWall.HasMG = true;

            // A PIR inside the room, 50 below the top wall, looking right, and a second sensor
            // wired to it over a data bus.
            SensorViewModel pir = new SensorViewModel(new Point(250, 150));
            pir.Type = SensorViewModel.SensorType.PIR;
            pir.Rotation = 90;
            SensorViewModel keypad = new SensorViewModel(new Point(120, 180));
            keypad.Type = SensorViewModel.SensorType.KL;
            foreach (SensorViewModel sensor in new[] { pir, keypad })
            {
                plan.Sensors.Add(sensor);
                sensor.ElementConnectors[0].Hotspot = new Point(sensor.X + 20, sensor.Y + 20);
            }
            pir.CalculateClipRegion(plan);
            WireViewModel wire = new WireViewModel(pir, keypad, WireViewModel.WireType.DataBus);
            plan.Wires.Add(wire);

            foreach (ConnectionViewModel segment in plan.WallSegments)
            {
                Console.WriteLine("{0} {1}: {2}, length {3}", segment.Type, segment.Name, segment.Points, segment.GetLength());
            }
            Console.WriteLine("Door: from {0} to {1}, leaf end {2}, arc control {3}", door.StartingPoint, door.EndingPoint, door.DoorLineEnd, door.Control1);
            Console.WriteLine("MG icon at ({0}, {1}), shown: {2}", topWall.MGIconPosX, topWall.MGIconPosY, topWall.ShowMG);
            Console.WriteLine("PIR cone: {0}", pir.DiagramData);
            Console.WriteLine("PIR cone clipped by the walls: {0}", pir.DiagramClipData);
            Console.WriteLine("Wire lines: {0} - {1} and {2} - {3}", wire.Wire1Start, wire.Wire1End, wire.Wire2Start, wire.Wire2End);
            Console.WriteLine("Connectors connected: {0}, {1}", pir.ElementConnectors[0].IsConnected, keypad.ElementConnectors[0].IsConnected);

            // Dragging the top right node 50 further right: the segments on it follow.
            NodeViewModel moved = plan.Nodes[1];
            moved.X += 50;
            moved.CombinedConnectors[0].Hotspot = new Point(moved.X + 20, moved.Y + 20);
            Console.WriteLine("After the move: {0}, {1}", topWall.Points, door.Points);
        }
    }
}
