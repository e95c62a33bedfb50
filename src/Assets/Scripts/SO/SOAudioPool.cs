/*
 * A ScriptableObject holding a set of audio clips, one of which is picked at random.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SOAudioPool", menuName = "SO/AudioPool")]
public class SOAudioPool : ScriptableObject
{
    public AudioClip[] Sounds;
    public AudioClip GetRandomSound()
    {
        // Random.Range with int arguments excludes the upper bound, so every index from 0 to
        // Length-1 can be picked; an empty array throws here.
        return Sounds[Random.Range(0, Sounds.Length)];
    }
}
