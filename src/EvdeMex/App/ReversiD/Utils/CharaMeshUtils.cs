/*
 * Precomputes UV coordinates for a 4 by 4 grid of cells on a texture, plus a 2 by 10 grid of
 * vertex UVs inside each cell. One private instance is built at type initialization. Its
 * constructor sets the static grid sizes first because the nested structs read them while
 * building. LoadUV returns one cell's vertex UVs by column and row.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public class CharaMeshUtils
    {
        public static ushort MeshMapHorizontalNumber { get; private set; }
        public static ushort MeshMapVerticalNumber { get; private set; }
        public static ushort TextureMapHorizontalNumber { get; private set; }
        public static ushort TextureMapVerticalNumber { get; private set; }

        private CharaMeshUtils()
        {
            // These must be set before TextureMapData is created, because MapRect sizes and steps
            // its UV array from them. Zero values would give a one-element array and infinite
            // steps.
            MeshMapHorizontalNumber = 1;
            MeshMapVerticalNumber = 9;
            TextureMapHorizontalNumber = 4;
            TextureMapVerticalNumber = 4;
            TextureMap = new TextureMapData(TextureMapHorizontalNumber, TextureMapVerticalNumber);
        }

        [StructLayout(LayoutKind.Sequential, Size = 1)]
        private struct TextureMapData
        {
            /// <summary>
            /// Allocates the cell table indexed [column, row] and fills it. Both counts must be
            /// positive.
            /// </summary>
            public TextureMapData(int x, ushort y)
            {
                HorizontalNumber = x;
                VerticalNumber = y;
                UVData = new MapRect[HorizontalNumber, VerticalNumber];
                SetUVMap();
            }

            public MapRect[,] UVData { get; private set; }

            public int HorizontalNumber { get; private set; }

            public ushort VerticalNumber { get; private set; }

            /// <summary>
            /// Cell (i, j) spans u from i/H to (i+1)/H, with row 0 at the top of the texture. For H
            /// = V = 4, cell (1, 0) has LB (0.25, 0.75), RB (0.5, 0.75) and LT (0.25, 1.0), and a
            /// Width of 0.25.
            /// </summary>
            private void SetUVMap()
            {
                var h = 1.0f / HorizontalNumber;
                var v = 1.0f / VerticalNumber;

                for (ushort j = 0; j < VerticalNumber; j++)
                {
                    for (var i = 0; i < HorizontalNumber; i++)
                    {
                        UVData[i, j] = new MapRect(new Vector2(Mathf.Abs(h * i), Mathf.Abs(1f - (v * (j + 1)))), new Vector2(Mathf.Abs(h * (i + 1)), Mathf.Abs(v * j)), new Vector2(Mathf.Abs(h * (i + 1)), Mathf.Abs(1f - (v * (j + 1)))), new Vector2(Mathf.Abs(h * i), Mathf.Abs(1f - (v * j))));
                    }
                }
            }

            public override string ToString()
            {
                var message = string.Format("[TextureMapData: UVData=\n");
                // The first index is the column, even though it is labelled y here.
                for (var y = 0; y < UVData.GetLength(0); y++)
                {
                    for (var x = 0; x < UVData.GetLength(1); x++)
                    {
                        message += string.Format("[{0}][{1}]={2}\n", y, x, UVData[y, x].ToString());
                    }

                    message += "\n";
                }

                message += "";
                return message;
            }
        }

        [StructLayout(LayoutKind.Sequential, Size = 1)]
        private struct MapRect
        {
            /// <summary>
            /// C# requires every struct field, UV included, to be assigned before an instance
            /// method runs, so UV is set to null before SetMeshArrayList.
            /// </summary>
            public MapRect(Vector2 lb, Vector2 rt, Vector2 rb, Vector2 lt)
            {
                LB = lb;
                RT = rt;
                RB = rb;
                LT = lt;
                Width = rt.x - LB.x;
                Height = rt.y - LB.y;
                UV = null;
                SetMeshArrayList();
            }

            public Vector2 LB { get; set; }

            public Vector2 RT { get; set; }

            public Vector2 RB { get; set; }

            public Vector2 LT { get; set; }

            public float Width { get; set; }

            public float Height { get; set; }

            public Vector2[] UV { get; private set; }

            /// <summary>
            /// Steps from LB in rows of MeshMapHorizontalNumber + 1 points, bottom row first. With
            /// 1 and 9, h is 0.25 and v is 1/36, so for LB (0.25, 0.75), UV[0] is (0.25, 0.75),
            /// UV[1] is (0.5, 0.75) and UV[19] is (0.5, 1.0).
            /// </summary>
            private void SetMeshArrayList()
            {
                UV = new Vector2[(MeshMapHorizontalNumber + 1) * (MeshMapVerticalNumber + 1)];
                var h = 1.0f / TextureMapHorizontalNumber / MeshMapHorizontalNumber;
                var v = 1.0f / TextureMapVerticalNumber / MeshMapVerticalNumber;
                var i = 0;
                for (var y = 0; y <= MeshMapVerticalNumber; y++)
                {
                    for (var x = 0; x <= MeshMapHorizontalNumber; x++)
                    {
                        UV[i] = new Vector2(LB.x + x * h, LB.y + y * v);
                        i++;
                    }
                }
            }

            public override string ToString()
            {
                return string.Format("[MapRect: LB = ({0}, {1}), RT = ({2}, {3}), RB = ({4}, {5}), LT = ({6}, {7})]", LB.x, LB.y, RT.x, RT.y, RB.x, RB.y, LT.x, LT.y);
            }
        }

        private TextureMapData TextureMap { get; set; }

        private MapRect TargetMap { get; set; }

        /// <summary>
        /// This initializer runs at type initialization, before any LoadUV call can reach
        /// TextureMap.
        /// </summary>
        private static CharaMeshUtils _instance = new CharaMeshUtils();

        /// <summary>
        /// x and y must each be 0 to 3. The returned array is the shared cached one, so changing it
        /// changes every later result for that cell.
        /// </summary>
        public static Vector2[] LoadUV(int x, int y)
        {
            return _instance.TextureMap.UVData[x, y].UV;
        }
    }
}
