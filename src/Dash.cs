/*
 * Refreshes the dashboard every fixed step from the car tagged "Player", covering the speed
 * readout, throttle bar, rev needle, gear label and turbo gauge.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dash : MonoBehaviour
{
    public Car car;
    public Text speed;
    public Text power;
    public Text gear;
    public Text boost_value;
    public RectTransform power_band;
    public RectTransform rpm_arrow;
    public Image boost_bar;
    public float max_boost;

    void Start()
    {
        car = GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
        max_boost = car.turbo_bar;
    }

    void FixedUpdate () {

        // The speed value is scaled by 1.4 and shown with no decimals.
        speed.text = (car.Speed * 1.4f).ToString("F0");

        // The bar height moves 15% toward its target each step, for example throttle 0.5 targets 2
        // + 14.5 = 16.5.
        power_band.sizeDelta = new Vector2(power_band.sizeDelta.x, Mathf.Lerp(power_band.sizeDelta.y, 2 + (car.ThrottleValue * 29f), 0.15f));

        // The needle angle follows the engine sound pitch: pitch 0 gives 112 degrees and pitch 1
        // gives -48.
        rpm_arrow.localEulerAngles = new Vector3(0,0,112 - (car.RevEngineSound.pitch * 160));

        // Positive gears show their number, negative ones show R and zero shows N.
        if (car.gear > 0)
        {
            gear.text = car.gear.ToString();
        }
        else
            if (car.gear < 0)
            {
                gear.text = "R";
            }
            else
            {
                gear.text = "N";
            }

        max_boost = car.turbo_bar;
        // The turbo gauge updates only when the car has a nonzero turbo value; a volume of 0.8
        // already fills the bar.
        if (max_boost > 0)
        {
            boost_bar.fillAmount = car.TurboSound.volume*1.25f;
            boost_value.text = (car.TurboSound.volume * max_boost*2).ToString("F1");
        }
    }
}
