using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fruitomation.Game
{
    public class LineDrawer : MonoBehaviour
    {
        [Serializable]
        private class LineInfo
        {
            public RectTransform[] Points;
        }

        [Header("Settings")]
        [SerializeField] private Material LineMaterial;
        [SerializeField] private LineInfo[] Lines;

        /// <summary>
        /// Renderers[i] draws Lines[i]. Update relies on this index match, so Lines must keep its
        /// length after Awake.
        /// </summary>
        private List<LineRenderer> Renderers = new();

        private void Awake() //Don't use start in case something is trying to call this before an awake
        {
            foreach (LineInfo line in Lines)
            {
                //Spawn in the game object with line renderer
                GameObject spawn = new GameObject("LineRenderer(Script Spawned)");
                spawn.transform.SetParent(transform);
                spawn.AddComponent<RectTransform>().anchoredPosition = new(0, 0);

                //Setup line renderer
                var rend = spawn.AddComponent<LineRenderer>();
                // The point count is fixed here, and Update writes one position per point. A
                // line's Points array must not grow afterwards.
                rend.positionCount = line.Points.Length;
                rend.material = LineMaterial;
                rend.widthMultiplier = 0.1f;

                //Add to renderers
                Renderers.Add(rend);

                //Apply current pos
                for (int i = 0; i < line.Points.Length; i++)
                {
                    rend.SetPosition(i, line.Points[i].position);
                }
            }
        }

        /// <summary>
        /// Positions are re-read every frame so the lines follow points that move.
        /// </summary>
        private void Update()
        {
            //Set the points based on the points provided
            for (int i = 0; i < Lines.Length; i++) 
            {
                var rend = Renderers[i];
                for (int j = 0; j < Lines[i].Points.Length; j++)
                {
                    rend.SetPosition(j, Lines[i].Points[j].position);
                }
            }
        }
    }
}
