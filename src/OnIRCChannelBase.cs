/*
 * Passes channel queries on to an IIRCChannelContainer found on an assigned object. If no object
 * is assigned, or the object has no container component, HasChannel is false and ChannelName and
 * Channel are null. Every property read does a fresh GetComponent lookup.
 */
using UnityEngine;

public class OnIRCChannelBase : MonoBehaviour, IIRCChannelContainer
{
    public GameObject _ChannelObject;

    public GameObject ChannelObject
    {
        get
        {
            return this._ChannelObject;
        }
    }

    public IIRCChannelContainer ChannelContainer
    {
        get
        {
            return this.ChannelObject != null ? this.ChannelObject.GetComponent<IIRCChannelContainer>() : null;
        }
    }

    public bool HasChannel
    {
        get
        {
            return this.ChannelContainer != null ? this.ChannelContainer.HasChannel : false;
        }
    }

    public string ChannelName
    {
        get
        {
            return this.ChannelContainer != null ? this.ChannelContainer.ChannelName : null;
        }
    }

    public IRCChannelController Channel
    {
        get
        {
            return this.ChannelContainer != null ? this.ChannelContainer.Channel : null;
        }
    }
}
