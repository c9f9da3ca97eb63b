using UnityEngine;
/// <summary>
/// Order right, left, mid; PlayerCol maps these to camera offsets.
/// </summary>
public enum Driection
{
    right,
    left,
    mid,
};
public class PlayerPosCol : MonoBehaviour
{
    public Driection driection;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
