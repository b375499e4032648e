/*
 * Puts Video on this object's RawImage at Start and plays it on a loop; Video and the RawImage
 * must both be set.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoTexture : MonoBehaviour
{
    public MovieTexture Video;

    // Use this for initialization
    void Start()
    {
        this.GetComponent<RawImage>().texture = Video;
        Video.loop = true;
        Video.Play();
    }
}
