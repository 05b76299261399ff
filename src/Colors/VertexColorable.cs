using UnityEngine;
using BRIREVAN;

namespace BRIREVAN.Colors
{
    // VertexColorable : colors every vertex of an instanced copy of a mesh asset

    [RequireComponent(typeof(MeshFilter))]
    [ExecuteInEditMode]
    [RequireComponent(typeof(MeshRenderer))]
    public class VertexColorable : BehaviourBase, IColorable
    {
        // mesh asset to duplicate and update color for
        public Mesh meshAsset;

        // mesh instance duplicated from the meshAsset shared across others
        private Mesh mesh;

        private MeshFilter meshFilter;

        // value of pink color for this mesh
        [SerializeField]
        private Color color = new Color(251f / 255f, 155f / 255f, 155f / 255f, 1f); // FB9B9B

        public Color Color
        {
            get { return GetColor(); }
            set { SetColor(value); }
        }

        // Awake this instance by initializing the instance mesh from the asset mesh
        private void Awake()
        {
            // With ExecuteInEditMode this also runs in the editor, recoloring the mesh there.
            Initialize();
        }

        // Initializes the MonoBehaviour instance
        private void Initialize()
        {
            if (mesh == null)
            {
                if (meshFilter == null)
                {
                    meshFilter = GetComponent<MeshFilter>();
                }

                // Each component edits its own copy, so recoloring leaves the shared asset and
                // other objects untouched. DontSave keeps the copy out of saved scenes.
                mesh = Instantiate(meshAsset);
                mesh.MarkDynamic();
                mesh.hideFlags = HideFlags.DontSave;
                mesh.name = meshAsset.name;
                meshFilter.mesh = mesh;
            }

            // Applies the serialized color on startup, even when the mesh already exists.
            SetColor(color);
        }

        // Destroys the instanced mesh
        protected void OnDestroy()
        {
            if (meshFilter == null)
            {
                meshFilter = GetComponent<MeshFilter>();
            }

            if (meshFilter != null && meshFilter.sharedMesh != null
                && (meshFilter.sharedMesh.hideFlags & HideFlags.DontSave) == HideFlags.DontSave)
            {
                // Takes the mesh currently on the filter rather than the field when it is an
                // instanced copy, and destroys it with asset destruction allowed.
                mesh = meshFilter.sharedMesh;
            }

            if (mesh)
            {
                DestroyImmediate(mesh, true);
                meshFilter.mesh = null;
            }
        }

        // Update MonoBehaviour presentation
        public virtual void UpdatePresentation(bool forceUpdate)
        {
            if (mesh != null)
            {
                int vertexCount = mesh.vertexCount;
                // Every vertex gets the same color. Color converts to Color32 by scaling each 0–1
                // channel to 0–255, so 251/255 becomes 251.
                Color32[] colors = new Color32[vertexCount];
                for (int i = 0; i < vertexCount; i++)
                {
                    colors[i] = Color;
                }
                mesh.colors32 = colors;
            }
        }

        // Gets the property value for selecting the flag color
        protected virtual Color GetColor()
        {
            return color;
        }

        // Sets the property value for selecting the flag color
        protected virtual void SetColor(Color value)
        {
            color = value;
            UpdatePresentation(true);
        }
    }
}
