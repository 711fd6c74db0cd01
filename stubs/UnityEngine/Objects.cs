// Stands in for Unity (UnityEngine): Unity is not rebuilt here. GameObjects, their
// components and the transform hierarchy, as far as the Scenario Viewer calls them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// GameObjects keep their components in a list whose first entry is always the Transform made
    /// in the constructor, and each Transform works out its world position and rotation from its
    /// parent chain.
    /// </summary>
    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // what the frame loop keeps of each script: Start called, a running Start coroutine
        internal bool m_started;
        internal IEnumerator m_coroutine;
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
    }

    public class Mesh
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
    }

    public class Transform : Component
    {
        Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // as in Unity, a new parent keeps the world position and rotation
        public Transform parent
        {
            get { return m_parent; }
            // Only world position and rotation are kept here, and localScale is left as it was,
            // unlike Unity, which also keeps the world scale.
            set
            {
                Vector3 worldposition = position;
                Quaternion worldrotation = rotation;
                if (m_parent != null) m_parent.m_children.Remove(this);
                m_parent = value;
                if (m_parent != null) m_parent.m_children.Add(this);
                position = worldposition;
                localRotation = m_parent == null ? worldrotation : Quaternion.Inverse(m_parent.rotation) * worldrotation;
            }
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int i) { return m_children[i]; }

        Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

        public Quaternion rotation { get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; } }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 position
        {
            get
            {
                if (m_parent == null) return localPosition;
                return m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition);
            }
            set
            {
                if (m_parent == null) { localPosition = value; return; }
                Vector3 local = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
                Vector3 s = m_parent.lossyScale;
                localPosition = new Vector3(div(local.x, s.x), div(local.y, s.y), div(local.z, s.z));
            }
        }

        static float div(float a, float b) { return b == 0 ? 0 : a / b; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        bool m_active = true;

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            t.name = name;
            m_components.Add(t);
            FrameLoop.gameObjects.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }

        public bool activeSelf { get { return m_active; } }

        /// <summary>
        /// Only the flag changes, with no OnEnable or OnDisable called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { m_active = value; }

        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            component.name = name;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in m_components)
            {
                if (c is T) return c as T;
            }
            return null;
        }
    }
}
