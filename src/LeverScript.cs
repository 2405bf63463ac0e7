/*
 * Runs a puzzle lever whose only state is its current sprite: "levers_02" is off and "levers_01"
 * is on. Start registers the lever with its PuzzlePurpleScript. While the lever is off, releasing
 * LeftShift or joystick button 2 within 32 units of the player turns it on and asks the puzzle to
 * check its results. Two seconds later, Update turns it back off with a click.
 */
using UnityEngine;

public class LeverScript : MonoBehaviour {

    MarioScript player;
    float timer = 0;
    tk2dSprite sprite;
    public PuzzlePurpleScript p2;
    // Use this for initialization
    void Start () {
        sprite = GetComponent<tk2dSprite>();
        sprite.SetSprite("levers_02");
        p2.lever = this;
    }
	
	// Update is called once per frame
	void Update () {
        if (player == null)
        { player = MainScript.m_instance.player; }

        if (IsOn())
        {
            if (Time.time > timer)
            {
                MainScript.PlaySound("PuzzleClick2", false, false);
                sprite.SetSprite("levers_02");
            }
        }else
        { 
            float distance = Vector3.Distance(player.transform.position, transform.position);
            if (distance < 32)
            {
                if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.JoystickButton2))
                {
                    sprite.SetSprite("levers_01");
                    MainScript.PlaySound("PuzzleClick2", false, false);
                    p2.CheckResults();
                    timer = Time.time + 2;
                }
            }
        }
    }

    bool IsOn()
    {
        return sprite.CurrentSprite.name.Equals("levers_01");
    }
}
