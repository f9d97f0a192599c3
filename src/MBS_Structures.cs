/*
 * Plain value-type records for coordinates, variables, scene objects, moves, cameras and light
 * colors, with fields only and no behavior.
 */
using System.Drawing;

namespace MBSControl
{
    public class MBS_Structures
    {
        public struct Coordinates
        {
            public double X;
            public double Y;
            public double Z;
        }
        
        public struct Variable
        {
            public string name;
            public double value;
        }
        
        /// <summary>
        /// Inside MBS_Structures the name Object refers to this struct, not System.Object.
        /// </summary>
        public struct Object
        {
            public string name;
            public int typ;

            public Coordinates position;
            public Coordinates rotation;
            public Coordinates size;
        }

        public struct Rotate
        {
            public double StartPos;
            public double StopPos;
            public int setPos;
        }

        public struct LinearMove
        {
            public Coordinates StartPos;
            public Coordinates StopPos;
            public int setPos;
        }

        public struct MoveObject
        {
            /// <summary>
            /// Being a struct, obj is copied on assignment, so changing it does not change the
            /// Object it came from.
            /// </summary>
            public Object obj;
            public Coordinates targetPos;

            public int setPos;
        }

        public struct Camera
        {
            public string name;
            public bool techView;
        }

        public struct ColorsOfLight
        {
            public Color Sky;
            public Color Enviroment;
            public Color Diffuse;
        }
    }
}
