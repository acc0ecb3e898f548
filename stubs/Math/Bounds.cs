// Stand-in for UnityEngine's Bounds (plain, for running the scripts outside Unity).
using System;

namespace UnityEngine
{
    // World-axis box given by its center and extents (half its size).
    public struct Bounds
    {
        Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }

        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }
}
