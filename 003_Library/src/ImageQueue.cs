/*
 * Holds coroutine enumerators waiting to run, plus a cap and a running count; callers do the
 * scheduling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ImageQueue {
	public Queue<System.Collections.IEnumerator> queue;
	public int maxActive = 0, currActive = 0;

	public ImageQueue(int maxActive){
		this.maxActive = maxActive;
		this.queue = new Queue<System.Collections.IEnumerator>();
	}
}
