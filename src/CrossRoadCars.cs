/*
 * Scrolls four groups of car transforms along their local z axis every frame, wrapping each car
 * between -55 and 55 so the groups loop endlessly. CarsPos and CarsPos2 move toward negative z,
 * and the two opposing groups move toward positive z, each group at its own speed field. Only the
 * first group reacts to traffic: a forward raycast per car eases the shared CarSpeed toward 1 when
 * something is within 10 units ahead, and toward 10 otherwise.
 */
using UnityEngine;
using ModTool.Interface;

public class CrossRoadCars : ModBehaviour
{
    public Transform[] CarsPos;
    public Transform[] CarsPos2;
    public Transform[] OpposingCarsPos;
    public Transform[] OpposingCarsPos2;

    public float CarSpeed;
    public float CarSpeed2;
    public float CarSpeed3;
    public float CarSpeed4;

    private float TempSpeed1;

    private void Update()
    {
        if (CarsPos.Length > 0)
        {
            foreach (var car in CarsPos)
            {
                // The ray starts one unit above the car's pivot. Because every car in this group
                // shares CarSpeed, each car's hit or miss nudges the same value, and the next car
                // in the loop starts from the result.
                if (Physics.Raycast(new Vector3(car.position.x, car.position.y + 1, car.position.z), car.forward, out RaycastHit hit, 10))
                {
                    TempSpeed1 = 1;
                }
                else
                {
                    TempSpeed1 = 10;
                }
                // The change is capped at deltaTime*50 per car; at 60 fps that is about 0.83, so
                // easing from 10 down to 1 takes about 11 steps.
                CarSpeed = Mathf.MoveTowards(CarSpeed, TempSpeed1, Time.deltaTime * 50);
                var TempPos = car.localPosition;

                TempPos.z -= Time.deltaTime * CarSpeed;
                // When a car passes -55 it jumps straight to 55 and the overshoot is dropped, so
                // -55.3 becomes 55.
                if (TempPos.z < -55)
                {
                    TempPos.z = 55;
                }
                car.localPosition = TempPos;
            }
        }
        if (CarsPos2.Length > 0)
        {
            foreach (var car in CarsPos2)
            {                
                var TempPos = car.localPosition;

                // This group and both opposing groups use their speeds exactly as set, with no
                // obstacle check.
                TempPos.z -= Time.deltaTime * CarSpeed2;
                if (TempPos.z < -55)
                {
                    TempPos.z = 55;
                }
                car.localPosition = TempPos;
            }
        }
        if (OpposingCarsPos.Length > 0)
        {
            foreach (var car in OpposingCarsPos)
            {
                var TempPos = car.localPosition;

                TempPos.z += Time.deltaTime * CarSpeed3;
                // The mirror wrap for oncoming cars: past 55 they jump back to -55.
                if (TempPos.z > 55)
                {
                    TempPos.z = -55;
                }
                car.localPosition = TempPos;
            }
        }
        if (OpposingCarsPos2.Length > 0)
        {
            foreach (var car in OpposingCarsPos2)
            {
                var TempPos = car.localPosition;

                TempPos.z += Time.deltaTime * CarSpeed4;
                if (TempPos.z > 55)
                {
                    TempPos.z = -55;
                }
                car.localPosition = TempPos;
            }
        }
    }
}
