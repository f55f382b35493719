/*
 * Holds inspector fields for a target script, a completion method name and a play-on-start flag.
 */
using UnityEngine;

public class PlayMovieOnTexture : MonoBehaviour
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvokeOnComplete;

    public bool m_bPlayOnStart = true;

    private void PlayMovie()
    {

    }
}
