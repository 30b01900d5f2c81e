// Stand-in for the game's HeroController, which Everbloom finds by reflection through its static
// instance to follow the player.
using UnityEngine;

public class HeroController : MonoBehaviour
{
    public static HeroController instance;

    private void Awake()
    {
        instance = this;
    }
}
