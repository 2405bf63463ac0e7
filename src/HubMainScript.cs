/*
 * Spawns one wandering pixie for each collected pigment in the hub. Awake finds the tilemap layer
 * whose name contains "Main". The first Update reads the pigment count by scene name, as the GUI
 * handler does, and calls AddPigment that many times. AddPigment fills the first empty slot of a
 * 100-entry array, so requests beyond 100 create nothing. It places the pixie at the given
 * coordinates or on a random empty tile.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HubMainScript : MonoBehaviour
{
    public tk2dTileMap tileMap;
    HubPixieScript[] pigments;
    int layer_main;

    int world_pigment = -1;

    void Awake()
    {
        // The last matching layer wins; if none matches, layer_main stays 0.
        for (int i = 0; i < tileMap.Layers.Length; i++)
        {
            if (tileMap.data.Layers[i].name.Contains("Main"))
            {
                layer_main = i;
            }
        }
        pigments = new HubPixieScript[100];
    }

    private void Update()
    {
        // The spawn runs once: after the count is read, any value other than -1, including 0,
        // stops it from running again.
        if (world_pigment == -1)
        {
            // Game Progress
            if (SceneManager.GetActiveScene().name.Contains("Demo_purple"))
            {
                world_pigment = MainScript.m_instance.saveHandler.GetDemoPigmentsPurple();
            }
            else if (SceneManager.GetActiveScene().name.Contains("Demo_blue"))
			{
				world_pigment = MainScript.m_instance.saveHandler.GetDemoPigmentsBlue();
			}
			else
            {
                world_pigment = MainScript.GetWorldPixies();
            }

            if (world_pigment > 0)
            {
                for (int i = 0; i < world_pigment; i++)
                {
                    AddPigment();
                }
            }
        }
    }

    public void AddPigment(float pos_x = 0, float pos_y = 0)
    {
        for (int i = 0; i < pigments.Length; i++)
        {
            if (pigments[i] == null)
            {
                pigments[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/HubPixiePrefab"))).GetComponent<HubPixieScript>();

                int pos_x_i = 0;
                int pos_y_i = 0;

                // The default (0, 0) means a random position, so an explicit spawn at the origin
                // is also randomised.
                if (pos_x == 0 && pos_y == 0)
                {
                    // Retries random cells until one is empty on the Main layer (GetTile returns
                    // -1). Tiles are 32 units, so tile (3, 5) becomes world position (96, 160).
                    while (true)
                    {
                        pos_x_i = Random.Range(0, tileMap.width);
                        pos_y_i = Random.Range(0, tileMap.height);
                        int n = tileMap.GetTile(pos_x_i, pos_y_i, layer_main);
                        if (n == -1)
                        {
                            break;
                        }
                    }
                    pigments[i].transform.position = new Vector3(pos_x_i * 32, pos_y_i * 32, 0);
                }
                else
                {
                    pigments[i].transform.position = new Vector3(pos_x, pos_y, 0);
                }

                // Passes the tilemap and layer so the pixie can choose its own empty-tile targets.
                pigments[i].tileMap = tileMap;
                pigments[i].layer_main = layer_main;
                break;
            }
        }
    }
}
