/*
 * Passes each unit of unloaded content to every registered listener. ScoopControl calls
 * ReceiveContent once for each unit it holds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// A place where content is unloaded; every listener gets each unit it receives.
    /// </summary>
    public class UnloadingContentZone : MonoBehaviour
    {
        private List<IContentReceiveListener> listeners = new List<IContentReceiveListener>();

        public void AddReceiveListener(IContentReceiveListener listener)
        {
            listeners.Add(listener);
        }

        public void RemoveReceiveListener(IContentReceiveListener listener)
        {
            listeners.Remove(listener);
        }

        public void ReceiveContent(ContentType contentType)
        {
            // Iterating over a copy lets a listener add or remove listeners during the call.
            foreach (var listener in listeners.ToArray())
            {
                listener.OnContentReceive(contentType);
            }
        }
    }
}
