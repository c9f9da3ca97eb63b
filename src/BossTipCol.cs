/*
 * Blinks this object's Image by ping-ponging its alpha between 0 and 1, and hides the object 3
 * seconds after each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
public class BossTipCol : MonoBehaviour
{
    Image image;
    private void OnEnable()
    {
        Invoke("CloseTip", 3f);
    }
    // Use this for initialization
    void Start()
    {
        image = gameObject.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        float r = image.color.r;
        float g = image.color.g;
        float b = image.color.b;
        // Time.time * 2.5 moves the alpha 0 to 1 to 0 once every 0.8 seconds.
        float alpha = Mathf.PingPong(Time.time *2.5f, 1);
        image.color = new Color(r, g, b, alpha);
    }

    void CloseTip() {
        gameObject.SetActive(false);
    }
}
