/*
 * Declares a component type whose only method, Awake, has an empty body.
 */
using UnityEngine;

using DradaVia;
using DradaVia.Utils;


public class AndroidAdIcon : DradaVia.Utils.BaseBehaviour
{
	//--------------- MonoBehaviour Methods -------------------

	void Awake()
	{
	}

}
