/*
 * Both Unity callbacks have empty bodies, so this component adds no behaviour.
 */
using UnityEngine;

public class WorldMinigameTreasure : MonoBehaviour
{

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
