/*
 * Trigger volume that marks what enters it as in water and clears that flag on exit. The first
 * MinigameCharacter found on the collider or its parents gets the flag, as does a PropBase on the
 * collider itself or, failing that, one on a parent. ApplyWaterForce is a static helper that gives
 * a rigidbody water drag and an upward push that weakens with height.
 */
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WaterZone : MonoBehaviour
{
    public void OnTriggerEnter(Collider collider)
    {
        MinigameCharacter[] charactersFound =  collider.transform.GetComponentsInParent<MinigameCharacter>();
        if (charactersFound.Length > 0) charactersFound[0].IsInWater = true;

        PropBase propFound = collider.transform.GetComponent<PropBase>();
        PropBase propParentFound = collider.transform.GetComponentInParent<PropBase>();
        if (propFound != null) propFound.IsInWater = true;
        else if(propParentFound != null) propParentFound.IsInWater = true;
    }

    public void OnTriggerExit(Collider collider)
    {
        MinigameCharacter[] charactersFound =  collider.transform.GetComponentsInParent<MinigameCharacter>();
        if (charactersFound.Length > 0) charactersFound[0].IsInWater = false;

        PropBase propFound = collider.transform.GetComponent<PropBase>();
        PropBase propParentFound = collider.transform.GetComponentInParent<PropBase>();
        if (propFound != null) propFound.IsInWater = false;
        else if(propParentFound != null) propParentFound.IsInWater = false;
    }

    public static void ApplyWaterForce(Rigidbody rb, Transform transform, float multiplier = 1f)
    {
        // The push scales by 1.01 - (y + 12) / 14.5: at y = -12 it is 1.01 × 200 × multiplier, at
        // y = 2.5 only 2 × multiplier, and above about y = 2.645 it turns downward.
        float ypos = transform.position.y + 12f;
        rb.drag = 3f;
        Vector3 totalForwardForce = Vector3.up * 5f * multiplier;
        totalForwardForce *= 1.01f - ypos / 14.5f;
        rb.AddForce(totalForwardForce * 40f, ForceMode.Acceleration);
    }
}
