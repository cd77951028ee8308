/*
 * Paints every vertex of a mesh with color1 and stores color2's red, green and blue in the vertex
 * normals, giving each vertex a second color; color2's alpha is dropped.
 */
using UnityEngine;

namespace Assets.Code.Spine
{
    class SpineHelpers
    {
        public static void setMesh2Colors(Mesh mesh, Color color1, Color color2)
        {
            var colors = mesh.vertexCount;

            var cols = new Color[colors];
            var norms = new Vector3[colors];

            for (int i = 0; i < colors; i++)
            {
                cols[i] = color1;
                norms[i] = new Vector3(color2.r, color2.g, color2.b);
            }

            mesh.colors = cols;
            mesh.normals = norms;
        }
    }
}
