/*
 * Keeps a slider and a text field in step with one sensitivity value and announces each change
 * through OnMouseSensitivityChanged. Moving the slider writes the field. Edited text is parsed,
 * clamped to the slider range and written to the slider. Both paths then go through
 * SetSensitivity, which rewrites both controls and fires the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MouseSensitivity : MonoBehaviour
{
    [SerializeField]
    private float sensitivity = 20f;
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private TMPro.TMP_InputField inputField;
    public event Action<float> OnMouseSensitivityChanged;

    void Start()
    {
        Initialize();
        // Listeners are added after Initialize, so setting the starting value fires none of them.
        inputField.onEndEdit.AddListener(OnInputFieldValueChanged);
        slider.onValueChanged.AddListener(OnSliderValueChanged);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Initialize()
    {
        // Once listeners exist this fires onValueChanged again, but the slider ignores a value
        // equal to its current one, so the loop ends after one pass.
        slider.value = sensitivity;
        inputField.text = sensitivity.ToString("0.0");
    }

    /// <summary>
    /// 設定靈敏度
    /// </summary>
    /// <param name="value">滑鼠靈敏度</param>
    public void SetSensitivity(float value = 50)
    {
        sensitivity = value;
        // The slider and field show the new value too.
        Initialize();
        OnMouseSensitivityChanged?.Invoke(sensitivity);
    }

    /// <summary>
    /// 滑塊值改變時調用
    /// </summary>
    /// <param name="value">滑塊的值</param>
    void OnSliderValueChanged(float value)
    {
        //將數值設定為文本框文字內容
        inputField.text = value.ToString("0.0");
        SetSensitivity(value);
    }

    /// <summary>
    /// 輸入框被編輯時調用
    /// </summary>
    /// <param name="input">輸入框的值</param>
    void OnInputFieldValueChanged(string input)
    {
        float value;
        if (float.TryParse(input, out value))
        {
            // 確保解析結果在滑塊的最小值和最大值之間
            value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
            // 將值設定為滑塊的數值
            slider.value = value;
            SetSensitivity(value);
        }
        else
        {
            Debug.Log("輸入無效");
        }
    }
}
