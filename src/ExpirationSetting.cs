/*
 * Unity asset, creatable from the Create menu, that holds an integer named dates and a list of
 * directory requirement strings, which starts empty.
 */
using UnityEngine;

[CreateAssetMenu]
public class ExpirationSetting : ScriptableObject
{
    public int      dates;
    public string[] directoryRequirements = new string[0];
}
