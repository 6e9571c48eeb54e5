/*
 * Fires a UnityEvent after a delay, either from Awake when autorun is set or on demand through the
 * public overload.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventInvoker : MonoBehaviour
{
    public bool autorun;
    public float delay;
    public UnityEvent eventToInvoke;

    void Awake(){
        if (autorun){
            // The name refers to the private parameterless overload, which MonoBehaviour.Invoke
            // calls after the delay.
            Invoke("Invoke", delay);
        }   
    }

    public void Invoke(float aDelay){
        Invoke("Invoke", aDelay);
    }

    private void Invoke(){
        eventToInvoke.Invoke();
    }
}
