/*
 * Serializable data shapes for an audio bank description: a named bank holds a list of events and
 * a list of resources, and each event carries its playback settings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AudioBankJSON
{
    public string name;
    public List<AudioEventJSON> audioEvents;
    public List<AudioResourceJSON> audioResources;
}

[Serializable]
public class AudioEventJSON
{
    public string name;
    public string channel;
    /// <summary>
    /// Refers to a resource by its name in the bank's audioResources list. Nothing here checks that
    /// a resource with that name exists.
    /// </summary>
    public string resourceName;
    public double startVolume;
    public double fadeTime;
    public string ducking;
    public string limitGroup;
    public bool   loop;
    public int    maxCount;
}

[Serializable]
public class AudioResourceJSON
{
    public string name;
    public string type;
    public string format;
    public int channelCount;
}
