/*
 * Parameterless event asset: Raise calls every registered GameEventListener, registration skips
 * duplicates, and the list lives only in memory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Events/Event")]
public class GameEventSO : ScriptableObject { 
    
    private readonly List<GameEventListener> eventListeners = new List<GameEventListener>();

    public void Raise() {
        // Walks backwards so a listener that unregisters itself in its response does not make the
        // loop skip the next one.
        for(int i = eventListeners.Count -1; i >= 0; i--) eventListeners[i].OnEventRaised(); 
    } 
    
    public void RegisterListener(GameEventListener listener) {
        if(!eventListeners.Contains(listener)) eventListeners.Add(listener); 
    }
    
    public void UnregisterListener(GameEventListener listener) {
        if(eventListeners.Contains(listener)) eventListeners.Remove(listener); 
    }
}
