using UnityEngine;

// this component is for demo purposes
public class RotateSample:MonoBehaviour
{
    void Start()
    {
        // Rotates a quarter turn about x and back forever, after a 0.4 second delay.
        iTween.RotateBy(gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
    }
}
