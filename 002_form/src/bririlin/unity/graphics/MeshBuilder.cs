/*
 * Collects vertex positions, texture coordinates, optional colors and triangle indices into Unity
 * meshes that are rebuilt every time they are converted. Data is split first into layers keyed by
 * the manager's CurrentDepthLayer, then into groups that each own one dynamic Mesh. A primitive is
 * started by AddQuad, or by ReadyAddition followed by AddVertex and the index methods; each start
 * lowers the manager's CurrentDepth by one step, so later primitives get smaller z values. Indices
 * are written relative to the current group's head vertex. ConvertMesh copies a layer's current
 * group into its Mesh, and Reset zeroes the counts so the buffers are refilled on the next build.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace bririlin.unity.graphics {
    public class MeshBuilder : IDisposable {
        private MeshManager meshMan;
        /// <summary>
        /// Only ReadyAddition and AddQuad assign this, so AddVertex and the index methods must
        /// follow one of them or they have no layer to write to.
        /// </summary>
        internal Layer currentLayer;
        internal Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        /// <summary>
        /// When false, the color arrays are never grown and no colors are sent to the mesh.
        /// </summary>
        internal bool vertexColor;
        internal int emptyFrames = 0;
        /// <summary>
        /// Running sum of the stored z of every vertex added since the last Reset.
        /// </summary>
        internal float DepthTotal;
        internal Material material;

        /// <summary>
        /// Multiplier applied to a vertex's own z before the running depth is added; DEPTH_STEP is
        /// derived from it.
        /// </summary>
        private float DEPTH_SCALE;
        private float DEPTH_STEP;

        public MeshBuilder(MeshManager meshMan, bool vertexColor, Material material) {
            this.meshMan = meshMan;
            this.vertexColor = vertexColor;
            this.material = material;

            layers[0] = new Layer(this, 0);
            // With 16 or fewer depth bits, or with no offscreen target, the scale is 1024 and the
            // step is 102.4; otherwise the scale is 1.5 and the step is 0.15.
            DEPTH_SCALE = meshMan.GetGraphics().GetDepthBits() <= 16 ? 1024 : 1.5f;
            if (meshMan.offscreen_ == null) {
                DEPTH_SCALE = 1024;
            }
            DEPTH_STEP = 0.1f * DEPTH_SCALE;
            Reset();
        }

        // reset state before building
        public void Reset() {
            // Counts and heads are zeroed but the arrays, groups and each layer's currentGroup are
            // kept, so buffers are reused and overwritten from index 0.
            foreach (Layer layer in layers.Values) {
                foreach (Group group in layer.groups) {
                    group.vertexCount = 0;
                    group.indexCount = 0;
                    group.head = 0;
                }
            }
            DepthTotal = 0;
        }

        // called when a new quad is about to added
        public void ReadyAddition() {
            // Must run before the layer lookup so a full group is swapped out before head is taken
            // from it.
            CheckAndExpandGroup();
            meshMan.CurrentDepth -= DEPTH_STEP;
            currentLayer = GetLayer();
            // Later AddIndex and AddIndicies values are offsets from this vertex, so index 0 means
            // the first vertex added after this call.
            currentLayer.Current.head = currentLayer.Current.vertexCount;
        }

        /// <summary>
        /// Opens a new group in the active layer once the current one holds 60000 vertices or 55000
        /// indices, and flags whichever group stays current as changed.
        /// </summary>
        protected void CheckAndExpandGroup() {
            Layer layer = GetLayer();
            if (layer.Current == null) {
                return;
            }
            Group group = layer.Current;
            if (group.vertexCount >= 60000
                || group.indexCount >= 55000) {
                layer.groups.Add(group = new Group(this));
                layer.currentGroup++;
            }

            group.change = true;
        }

        /// <summary>
        /// Grows the current group's arrays to fit add more vertices, with half of the current
        /// count as spare room; for example 100 vertices plus 4 gives room for 154.
        /// </summary>
        protected void CheckAndExpand(int add) {
            Layer layer = currentLayer;
            Group group = layer.Current;
            if (group.verticies.Length < group.vertexCount + add) {
                int newLength = group.vertexCount + add + group.vertexCount / 2;
                Vector3[] newVerticies = new Vector3[newLength];
                Vector2[] newTexCoords = new Vector2[newLength];
                Array.Copy(group.verticies, 0, newVerticies, 0, group.verticies.Length);
                Array.Copy(group.texcoords, 0, newTexCoords, 0, group.texcoords.Length);
                group.verticies = newVerticies;
                group.texcoords = newTexCoords;
                // The color array is grown only in vertex-color mode, so it stays empty otherwise.
                if (vertexColor) {
                    Color[] _newColors = new Color[newLength];
                    Array.Copy(group.colors, 0, _newColors, 0, group.colors.Length);
                    group.colors = _newColors;
                }
            }
        }

        public void AddVertex(float x, float y, float z, Color color) {
            AddVertex(x, y, z, 0, 0, color);
        }
        public void AddVertex(Vector3 vertex, Color color) {
            AddVertex(vertex.x, vertex.y, vertex.z, 0, 0, color);
        }
        public void AddVertex(float x, float y, float z, float u, float v) {
            AddVertex(x, y, z, u, v, Color.white);
        }
        public void AddVertex(Vector3 vertex, float u, float v) {
            AddVertex(vertex.x, vertex.y, vertex.z, u, v, Color.white);
        }

        /// <summary>
        /// The stored z is the caller's z scaled by DEPTH_SCALE plus the current running depth;
        /// with scale 1.5, z 2 and depth -0.3 the stored z is 2.7.
        /// </summary>
        public void AddVertex(float x, float y, float z, float u, float v, Color color) {
            Layer layer = currentLayer;
            Group group = layer.Current;

            // Growth is checked for each vertex, so this works for any vertex count per primitive.
            CheckAndExpand(1);

            group.verticies[group.vertexCount].x = x;
            group.verticies[group.vertexCount].y = y;
            group.verticies[group.vertexCount].z = z * DEPTH_SCALE + meshMan.CurrentDepth;
            group.texcoords[group.vertexCount].x = u;
            group.texcoords[group.vertexCount].y = v;
            if (vertexColor) {
                group.colors[group.vertexCount] = color;
            }
            DepthTotal += group.verticies[group.vertexCount].z;
            group.vertexCount++;
        }
        public void AddVertex(Vector3 vertex, float u, float v, Color color) {
            AddVertex(vertex.x, vertex.y, vertex.z, u, v, color);
        }

        public void AddQuad(Vector3[] vertices, float tu, float tv, float tw, float th) {
            AddQuad(vertices, tu, tv, tw, th, Color.white);
        }
        /// <summary>
        /// Expects four corners, each given the same texture corner as the RectangleF overload
        /// gives at that position: the first gets (tu, tv+th), the second (tu+tw, tv+th), the third
        /// (tu+tw, tv) and the fourth (tu, tv).
        /// </summary>
        public void AddQuad(Vector3[] vertices, float tu, float tv, float tw, float th, Color color) {
            CheckAndExpandGroup();
            meshMan.CurrentDepth -= DEPTH_STEP;
            Layer layer = currentLayer = GetLayer();
            Group group = layer.Current;
            // Room is reserved for four vertices; the loop writes one per array element.
            CheckAndExpand(4);

            group.head = group.vertexCount;
            for (int i = 0; i < vertices.Length; i++) {
                group.verticies[group.vertexCount].x = vertices[i].x;
                group.verticies[group.vertexCount].y = vertices[i].y;
                group.verticies[group.vertexCount].z = vertices[i].z * DEPTH_SCALE + meshMan.CurrentDepth;
                group.texcoords[group.vertexCount].x = tu;
                group.texcoords[group.vertexCount].y = tv;
                if (i == 1 || i == 2) {
                    group.texcoords[group.vertexCount].x += tw;
                }
                if (i == 0 || i == 1) {
                    group.texcoords[group.vertexCount].y += th;
                }
                if (vertexColor) {
                    group.colors[group.vertexCount] = color;
                }
                DepthTotal += group.verticies[group.vertexCount].z;
                group.vertexCount++;
            }
            // Index storage grows to the needed size plus six and half the current count; with 12
            // indices it becomes 30 slots.
            if (group.indicies.Length < group.indexCount + 6) {
                int add = group.indexCount + 6 + 6 + group.indexCount / 2;
                int[] _i = new int[add];
                Array.Copy(group.indicies, 0, _i, 0, group.indicies.Length);
                group.indicies = _i;
            }

            // The recording is made with the start position before the six indices are written, so
            // a record knows where this quad's indices begin in the group.
            if (meshMan.meshRecord_ != null) {
                meshMan.meshRecord_.Add(group, group.indexCount, 6);
            }
            // Two triangles share the diagonal from the first to the third corner: (0,1,2) and
            // (0,2,3).
            group.indicies[group.indexCount] = group.head;
            group.indicies[group.indexCount + 1] = group.head + 1;
            group.indicies[group.indexCount + 2] = group.head + 2;
            group.indicies[group.indexCount + 3] = group.head;
            group.indicies[group.indexCount + 4] = group.head + 2;
            group.indicies[group.indexCount + 5] = group.head + 3;
            group.indexCount += 6;
        }

        /// <summary>
        /// Unlike the array overload, the rectangle's corners all sit at the current running depth
        /// with no DEPTH_SCALE term, so the whole quad is flat.
        /// </summary>
        public void AddQuad(RectangleF dst, float tu, float tv, float tw, float th, Color color) {
            CheckAndExpandGroup();
            meshMan.CurrentDepth -= DEPTH_STEP;
            Layer layer = currentLayer = GetLayer();
            Group group = layer.Current;
            CheckAndExpand(4);

            group.head = group.vertexCount;
            float z = meshMan.CurrentDepth;
            // Four vertices share one z, so the running total grows by four times it.
            DepthTotal += z * 4;
            group.verticies[group.vertexCount].x = dst.left;
            group.verticies[group.vertexCount].y = dst.top;
            group.verticies[group.vertexCount].z = z;
            group.texcoords[group.vertexCount].x = tu;
            group.texcoords[group.vertexCount].y = tv + th;
            if (vertexColor) {
                group.colors[group.vertexCount] = color;
            }
            group.vertexCount++;
            group.verticies[group.vertexCount].x = dst.right;
            group.verticies[group.vertexCount].y = dst.top;
            group.verticies[group.vertexCount].z = z;
            group.texcoords[group.vertexCount].x = tu + tw;
            group.texcoords[group.vertexCount].y = tv + th;
            if (vertexColor) {
                group.colors[group.vertexCount] = color;
            }
            group.vertexCount++;
            group.verticies[group.vertexCount].x = dst.right;
            group.verticies[group.vertexCount].y = dst.bottom;
            group.verticies[group.vertexCount].z = z;
            group.texcoords[group.vertexCount].x = tu + tw;
            group.texcoords[group.vertexCount].y = tv;
            if (vertexColor) {
                group.colors[group.vertexCount] = color;
            }
            group.vertexCount++;
            group.verticies[group.vertexCount].x = dst.left;
            group.verticies[group.vertexCount].y = dst.bottom;
            group.verticies[group.vertexCount].z = z;
            group.texcoords[group.vertexCount].x = tu;
            group.texcoords[group.vertexCount].y = tv;
            if (vertexColor) {
                group.colors[group.vertexCount] = color;
            }
            group.vertexCount++;
            if (group.indicies.Length < group.indexCount + 6) {
                int add = group.indexCount + 6 + 6 + group.indexCount / 2;
                int[] _i = new int[add];
                Array.Copy(group.indicies, 0, _i, 0, group.indicies.Length);
                group.indicies = _i;
            }

            if (meshMan.meshRecord_ != null) {
                meshMan.meshRecord_.Add(group, group.indexCount, 6);
            }
            group.indicies[group.indexCount] = group.head;
            group.indicies[group.indexCount + 1] = group.head + 1;
            group.indicies[group.indexCount + 2] = group.head + 2;
            group.indicies[group.indexCount + 3] = group.head;
            group.indicies[group.indexCount + 4] = group.head + 2;
            group.indicies[group.indexCount + 5] = group.head + 3;
            group.indexCount += 6;
        }
        public void AddQuad(RectangleF dst, float tu, float tv, float tw, float th) {
            AddQuad(dst, tu, tv, tw, th, Color.white);
        }

        /// <summary>
        /// Appends one index relative to the head set by the last ReadyAddition or AddQuad.
        /// </summary>
        public void AddIndex(int tris) {
            Layer layer = currentLayer;
            Group group = layer.Current;
            if (group.indicies.Length < group.indexCount + 1) {
                int add = group.indexCount + 1 + 6 + group.indexCount / 2;
                int[] _i = new int[add];
                Array.Copy(group.indicies, 0, _i, 0, group.indicies.Length);
                group.indicies = _i;
            }

            if (meshMan.meshRecord_ != null) {
                meshMan.meshRecord_.Add(group, group.indexCount, 1);
            }
            group.indicies[group.indexCount] = group.head + tris;
            group.indexCount++;
        }
        /// <summary>
        /// Each value is an offset from head; for head 40 and (0,1,2) the stored indices are 40, 41
        /// and 42.
        /// </summary>
        public void AddIndicies(params int[] tris) {
            Layer layer = currentLayer;
            Group group = layer.Current;

            if (group.indicies.Length < group.indexCount + tris.Length) {
                int add = group.indexCount + tris.Length + 6 + group.indexCount / 2;
                int[] _i = new int[add];
                Array.Copy(group.indicies, 0, _i, 0, group.indicies.Length);
                group.indicies = _i;
            }

            if (meshMan.meshRecord_ != null) {
                meshMan.meshRecord_.Add(group, group.indexCount, tris.Length);
            }
            for (int i = 0; i < tris.Length; i++) {
                group.indicies[group.indexCount] = group.head + tris[i];
                group.indexCount++;
            }
        }
        /// <summary>
        /// Only the first count entries of tris are used, so a reused buffer can be passed.
        /// </summary>
        public void AddIndicies(int[] tris, int count) {
            Layer layer = currentLayer;
            Group group = layer.Current;

            if (group.indicies.Length < group.indexCount + count) {
                int add = group.indexCount + count + 6 + group.indexCount / 2;
                int[] _i = new int[add];
                Array.Copy(group.indicies, 0, _i, 0, group.indicies.Length);
                group.indicies = _i;
            }

            if (meshMan.meshRecord_ != null) {
                meshMan.meshRecord_.Add(group, group.indexCount, count);
            }
            for (int i = 0; i < count; i++) {
                group.indicies[group.indexCount] = group.head + tris[i];
                group.indexCount++;
            }
        }
        /// <summary>
        /// Emits one triangle over the three vertices starting at head.
        /// </summary>
        public void AddTriangleIndicies() {
            Layer layer = currentLayer;
            Group group = layer.Current;
            if (group.indicies.Length < group.indexCount + 3) {
                int add = group.indexCount + 3 + 6 + group.indexCount / 2;
                int[] _i = new int[add];
                Array.Copy(group.indicies, 0, _i, 0, group.indicies.Length);
                group.indicies = _i;
            }

            if (meshMan.meshRecord_ != null) {
                meshMan.meshRecord_.Add(group, group.indexCount, 3);
            }
            group.indicies[group.indexCount++] = group.head;
            group.indicies[group.indexCount++] = group.head + 1;
            group.indicies[group.indexCount++] = group.head + 2;
        }

        /// <summary>
        /// Emits the same two-triangle split as AddQuad over the four vertices starting at head.
        /// </summary>
        public void AddQuadIndicies() {
            Layer layer = currentLayer;
            Group group = layer.Current;
            if (group.indicies.Length < group.indexCount + 6) {
                int add = group.indexCount + 6 + 6 + group.indexCount / 2;
                int[] _i = new int[add];
                Array.Copy(group.indicies, 0, _i, 0, group.indicies.Length);
                group.indicies = _i;
            }

            if (meshMan.meshRecord_ != null) {
                meshMan.meshRecord_.Add(group, group.indexCount, 6);
            }
            group.indicies[group.indexCount++] = group.head;
            group.indicies[group.indexCount++] = group.head + 1;
            group.indicies[group.indexCount++] = group.head + 2;
            group.indicies[group.indexCount++] = group.head;
            group.indicies[group.indexCount++] = group.head + 2;
            group.indicies[group.indexCount++] = group.head + 3;
        }

        /// <summary>
        /// Returns null when no layer exists for that key; otherwise only that layer's current
        /// group is converted.
        /// </summary>
        public Mesh ConvertMesh(int layer = 0) {
            foreach (var entry in layers) {
                if (entry.Key == layer) {
                    return ConvertMesh(entry.Value);
                }
            }
            return null;
        }

        internal Mesh ConvertMesh(Layer layer) {
            if (layer == null) {
                return null;
            }
            return ConvertMesh(layer.Current);
        }
        internal Mesh ConvertMesh(Group group) {
            if (group == null) {
                return null;
            }

            // The triangle list is trimmed and overwritten in place so it matches the first
            // indexCount indices and is reused between conversions.
            while (group.triangles.Count > group.indexCount) {
                group.triangles.RemoveAt(group.triangles.Count - 1);
            }
            for (int i = 0; i < group.indexCount; i++) {
                if (i < group.triangles.Count) {
                    group.triangles[i] = group.indicies[i];
                } else {
                    group.triangles.Add(group.indicies[i]);
                }
            }
            // Clearing first drops the previous triangles so the new vertex count can be set.
            group.mesh.Clear();
            // Only the first vertexCount slots of the backing arrays are assigned. Only vertices
            // referenced by triangles get drawn.
            group.mesh.SetVertices(group.verticies, 0, group.vertexCount);
            group.mesh.SetUVs(0, group.texcoords, 0, group.vertexCount);
            if (vertexColor) {
                group.mesh.SetColors(group.colors, 0, group.vertexCount);
            }
            // Submesh 0 receives all indices of the group.
            group.mesh.SetTriangles(group.triangles, 0);

            return group.mesh;
        }
        /// <summary>
        /// Returns the current group's mesh as last converted, without copying any new data into
        /// it.
        /// </summary>
        public Mesh GetMesh(int layer = 0) {
            foreach (var entry in layers) {
                if (entry.Key == layer) {
                    return entry.Value.Current.mesh;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts every group in every layer, not only the current groups that ConvertMesh
        /// converts.
        /// </summary>
        public int GetTriangleCount() {
            int i = 0;
            foreach (var layer in layers.Values) {
                foreach (var group in layer.groups) {
                    i += group.indexCount;
                }
            }
            return i / 3;
        }
        public int GetVertexCount() {
            int i = 0;
            foreach (var layer in layers.Values) {
                foreach (var group in layer.groups) {
                    i += group.vertexCount;
                }
            }
            return i;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="bririlin.unity.graphics.MeshBuilder"/>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="bririlin.unity.graphics.MeshBuilder"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to the current
        /// <see cref="bririlin.unity.graphics.MeshBuilder"/>; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj) {
            return ReferenceEquals(this, obj);
        }

        /// <summary>
        /// Serves as a hash function for a <see cref="bririlin.unity.graphics.MeshBuilder"/> object.
        /// </summary>
        /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Meshes are destroyed and buffers released; adding or converting afterwards has no arrays
        /// to write to.
        /// </summary>
        public void Dispose() {
            foreach (Layer layer in layers.Values) {
                foreach (Group group in layer.groups) {
                    if (group.mesh != null) {
                        UnityEngine.Object.Destroy(group.mesh);
                    }
                    group.mesh = null;
                    group.verticies = null;
                    group.texcoords = null;
                    group.colors = null;
                    group.indicies = null;
                    group.triangles = null;
                }
            }
        }

        /// <summary>
        /// Looks only at the first group of the first layer enumerated and reports whether its mesh
        /// is gone.
        /// </summary>
        public bool IsDisposed {
            get {
                foreach (Layer layer in layers.Values) {
                    foreach (Group group in layer.groups) {
                        return (group.mesh == null);
                    }
                }
                return false;
            }
        }

        public bool HasVertexColor() {
            return vertexColor;
        }

        /// <summary>
        /// Creates a layer, with one empty group, the first time a depth-layer key is used.
        /// </summary>
        private Layer GetLayer() {
            Layer layer;
            if (!layers.TryGetValue(meshMan.CurrentDepthLayer, out layer)) {
                layers[meshMan.CurrentDepthLayer] = layer = new Layer(this, meshMan.CurrentDepthLayer);
            }
            return layer;
        }

        /// <summary>
        /// One batch of geometry and its Unity mesh; the arrays are often longer than vertexCount
        /// and indexCount, and only those prefixes are meaningful.
        /// </summary>
        internal class Group {
            internal MeshBuilder builder;
            internal int vertexCount;
            internal int indexCount;
            internal bool vertexColor;
            /// <summary>
            /// Vertex position where the primitive being added begins; index methods add it to
            /// their offsets.
            /// </summary>
            internal int head;
            /// <summary>
            /// Set when geometry is added to the group or an index removal is queued.
            /// </summary>
            internal bool change;
            internal Mesh mesh = new Mesh();
            internal Vector3[] verticies = new Vector3[0];
            internal Vector2[] texcoords = new Vector2[0];
            internal Color[] colors = new Color[0];
            internal int[] indicies = new int[0];
            internal List<int> triangles = new List<int>();

            /// <summary>
            /// Index-array positions queued for removal by RemoveIndex and applied by
            /// UpdateRemoveMesh.
            /// </summary>
            internal List<int> removeIndicies = new List<int>();

            internal Group(MeshBuilder mb) {
                builder = mb;
                vertexColor = mb.vertexColor;
                mesh.MarkDynamic();
            }

            /// <summary>
            /// Only queues the position and raises the manager's AlterStaticMesh flag; the arrays
            /// change when UpdateRemoveMesh runs.
            /// </summary>
            internal void RemoveIndex(int index) {
                removeIndicies.Add(index);
                change = true;
                builder.meshMan.AlterStaticMesh = true;
            }

            /// <summary>
            /// Compacts vertices and indices after queued removals and renumbers the matching
            /// entries in list so they point at the new index positions.
            /// </summary>
            public void UpdateRemoveMesh(List<MeshRecord> list) {
                if (removeIndicies.Count <= 0) {
                    return;
                }

                // Each vertex pointed to by a removed index is marked -1; every other slot becomes
                // that vertex's new position.
                int[] offset = new int[vertexCount];

                for (int i = 0; i < removeIndicies.Count; i++) {
                    offset[indicies[removeIndicies[i]]] = -1;
                }

                int j = 0;
                // Surviving vertices are shifted down in order; for indices (0,1,2,0,2,3) with
                // position 5 removed, vertex 3 is dropped and the offsets become 0, 1, 2 and -1.
                for (int i = 0; i < vertexCount; i++) {
                    if (offset[i] == -1) {
                        continue;
                    }
                    offset[i] = j;
                    verticies[j] = verticies[i];
                    if (texcoords != null && i < texcoords.Length) {
                        texcoords[j] = texcoords[i];
                    }
                    if (colors != null && i < colors.Length) {
                        colors[j] = colors[i];
                    }
                    j++;
                }
                vertexCount = j;
                // Sorts the queued positions ascending so the loops below can remove them from the
                // back and match them from the front.
                for (int i = 0; i < removeIndicies.Count - 1; i++) {
                    for (int k = removeIndicies.Count - 1; k > i; k--) {
                        if (removeIndicies[k - 1] > removeIndicies[k]) {
                            int tmp = removeIndicies[k];
                            removeIndicies[k] = removeIndicies[k - 1];
                            removeIndicies[k - 1] = tmp;
                        }
                    }
                }

                // One slot per index position; a slot holds the record array whose first element
                // is that position.
                List<int[]> record = new List<int[]>();
                for (int i = 0; i < indexCount; i++) {
                    record.Add(null);
                }
                for (int i = 0; i < list.Count; i++) {
                    for (int j2 = 0; j2 < list[i].Groups.Count; j2++) {
                        if (list[i].Groups[j2] == this) {
                            record[list[i].Indicies[j2][0]] = list[i].Indicies[j2];
                        }
                    }
                }
                // Removing from the highest position down keeps the lower positions valid while
                // earlier entries are dropped.
                for (int i = removeIndicies.Count - 1; i >= 0; i--) {
                    record.RemoveAt(removeIndicies[i]);
                }
                // After the removals a slot's list position is its new index position, which is
                // written back into the record.
                for (int i = 0; i < record.Count; i++) {
                    if (record[i] != null) {
                        record[i][0] = i;
                    }
                }

                int rangeIndex = removeIndicies[0];
                j = 0;
                // Removed positions are skipped as they are reached; once the last one is consumed
                // rangeIndex stays behind i and never matches again. Kept indices are remapped
                // through offset, so (0,1,2,0,2,3) with position 5 removed becomes (0,1,2,0,2).
                for (int i = 0; i < indexCount; i++) {
                    if (i == rangeIndex) {
                        removeIndicies.RemoveAt(0);
                        if (removeIndicies.Count > 0) {
                            rangeIndex = removeIndicies[0];
                        }
                    } else {
                        indicies[j] = offset[indicies[i]];
                        j++;
                    }
                }
                indexCount = j;
            }
        }

        /// <summary>
        /// Ordered list of groups for one depth-layer key; only the group at currentGroup receives
        /// new geometry.
        /// </summary>
        internal class Layer {
            private const int DEPTH_MAX = 1498976;
            internal int layer;
            internal List<Group> groups = new List<Group>();
            internal int currentGroup;

            /// <summary>
            /// Starts with one group, so Current is available at once.
            /// </summary>
            internal Layer(MeshBuilder mb, int layer) {
                this.layer = layer;
                groups.Add(new Group(mb));
            }

            internal Group Current {
                get {
                    return groups[currentGroup];
                }
            }

            /// <summary>
            /// Sums the used index counts of every group in this layer.
            /// </summary>
            internal int GetIndexCount() {
                int count = 0;
                for (int i = 0; i < groups.Count; i++) {
                    count += groups[i].indexCount;
                }
                return count;
            }
        }
    }
}
