/*
 * Serializable pair of an audio clip and its playback volume, default 1.0.
 */
using System;
using UnityEngine.SceneManagement;
using DradaVia;
using UnityEngine;

namespace CyviVio
{
	[System.Serializable]
	public class AudioClipReference
	{
		public AudioClip audioClip;
		public float volume = 1.0f;
	}
}
