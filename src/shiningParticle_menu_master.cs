using UnityEngine;

/// <summary>
/// Shares the stick's position with the menu particles, which shift against it.
/// </summary>
public class shiningParticle_menu_master : MonoBehaviour {

    public static Vector2 mappedParallaxIntensity;

    void FixedUpdate () {
        mappedParallaxIntensity = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
    }
}
