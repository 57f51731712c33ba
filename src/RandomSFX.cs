/*
 * Plays one randomly chosen clip from this object's AudioSource on start, with the pitch set
 * between 0.9 and 1.1.
 */
using UnityEngine;

public class RandomSFX : MonoBehaviour {

    public AudioClip[] clips;
    AudioSource asource;

    void Start () {
        asource = GetComponent<AudioSource>();

        asource.clip = clips[Random.Range(0, clips.Length)];
        asource.Play();
        asource.pitch = Random.Range(0.9f, 1.1f);
	}
}
