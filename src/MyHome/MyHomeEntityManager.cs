/*
 * A single shared list of the home's placed objects: Add records each one, Clear destroys them all
 * and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyHome
{
    /// <summary>
    /// Keeps the objects that the home placed.
    /// </summary>
    public class MyHomeEntityManager
    {
        public static readonly MyHomeEntityManager Instance = new MyHomeEntityManager();

        private readonly List<GameObject> _entityLst = new List<GameObject>();

        public void Add(GameObject entity)
        {
            _entityLst.Add(entity);
        }

        public void Clear()
        {
            foreach (GameObject entity in _entityLst)
            {
                // Destroy takes effect at the end of the frame.
                Object.Destroy(entity);
            }

            _entityLst.Clear();
        }
    }
}
