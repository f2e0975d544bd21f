/*
 * Subclass of MpGameList whose Awake and Start only call the base versions.
 */
using WellaLor;
using UnityEngine;

public class MpGameListV1 : MpGameList {
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}
}
