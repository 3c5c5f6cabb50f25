/*
 * Spins about Z at Speed/100 turns per second; 5 gives 18°/s.
 */
using UnityEngine;

public class LightRoutationUse : MonoBehaviour
{
    public float Speed = 5f;	// 旋转速度
	
	void FixedUpdate()
    {
        transform.eulerAngles += Vector3.forward * 360 * Time.fixedDeltaTime * Speed / 100;
    }
}
