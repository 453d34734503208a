/*
 * TriggerTotem subclass that declares empty Start and Update methods.
 */
using UnityEngine;

public class TriggerTotemBaseCapacity
	: TriggerTotem
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
