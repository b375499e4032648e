/*
 * Supplies LandingStateBase with its landing base, resolved on every call: the ILandingBase on
 * LandingBaseObject when that is assigned, otherwise on the respawn base's BaseUnit.
 */
using System;
using UnityEngine;


[Serializable]
public class LandingState : LandingStateBase
{
	public GameObject LandingBaseObject;

	IRespawnBase RespawnBase {
		get
		{
			return GameObject.GetComponent<IRespawnBase>();
		}
	}

	ILandingBase LandingBase
	{
		get
		{
			var landingBaseObject = LandingBaseObject != null ? LandingBaseObject : RespawnBase.BaseUnit;
			return landingBaseObject.GetComponent<ILandingBase>();
		}
	}

	protected override ILandingBase GetLandingBase()
	{
		return LandingBase;
	}
}
