/*
 * Shows one possible hunt reward as a title, a rounded percentage (0.25 becomes 25%) and a row of
 * trophy models, using trophies/default when the named model is missing.
 */
using UnityEngine;

public class HuntRewardObject : MonoBehaviour
{
    public TextMesh titleText;
    public TextMesh probabilityText;
    public Transform trophySpot;

    public void Init(string title, float probability)
    {
        this.titleText.text = title;
        this.probabilityText.text = Mathf.RoundToInt(100.0f * probability) + "%";
    }

    public void MakeTrophies(string trophyId, int count)
    {
        Object temp = Resources.Load("trophies/" + trophyId);
        
        if(temp == null)
            temp = Resources.Load("trophies/default");

        GameObject go;

        // Centres the row with one unit between models: a count of 3 gives x positions of -1, 0
        // and 1, each model turned 180 degrees about Y.
        float offsetX = -count * 0.5f + 0.5f;

        for (int i = 0; i < count; i++)
        {
            go = Instantiate(temp) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localPosition = new Vector3(offsetX + i, -0.7f, 0);
            go.transform.localEulerAngles = new Vector3(0, 180, 0);	
        }
    }
}
