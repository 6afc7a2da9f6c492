using UnityEngine;

using DradaVia;
using DradaVia.Utils;
using DradaVia.Tweening;
using DradaVia.Manager;
using DradaVia.Tracking;


public class AndroidAdIcon : DradaVia.Utils.BaseBehaviour
{
	//--------------- MonoBehaviour Methods -------------------

	void Awake()
	{
	}

}
