using UnityEngine;
public class CameraDolly : MonoBehaviour
{
    public float rotationSpeed;
    // Update is called once per frame
    void Update()
    {
        // Turns rotationSpeed degrees about Y every frame, so speed follows frame rate.
        transform.Rotate(0, rotationSpeed, 0); ;
    }
}
