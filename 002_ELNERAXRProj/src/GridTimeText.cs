/*
 * Grid label that shows its time value as seconds with up to two decimals below one minute, and as
 * minutes and seconds from one minute on.
 */
using System;
using TMPro;
using UnityEngine;
using Color = UnityEngine.Color;

namespace ELNERA.XRProj
{
    public class GridTimeText : GridItem
    {
        private TextMeshProUGUI _text;

        private void Awake()
        {
            _text = GetComponent<TextMeshProUGUI>();
        }

        public override void Setup(Vector3 localPosition, float time)
        {
            base.Setup(localPosition, time);
            if (time < 60)
            {
                // Element 3 of decimal.GetBits holds the decimal scale in bits 16 to 23, and byte
                // 2 of it is the count of decimal digits. For example, 2.5 gives 1, so "F1" prints
                // "2.5", while 0.125 gives 3, which is clamped to 2.
                int scale = BitConverter.GetBytes(decimal.GetBits((decimal)time)[3])[2];
                scale = Mathf.Clamp(scale, 0, 2);
                _text.text = time.ToString(String.Format("F{0}", scale));
                return;
            }
            // For example, 75 seconds formats as "1:15".
            System.TimeSpan t = System.TimeSpan.FromSeconds(time);
            _text.text = t.ToString("m\\:ss");
        }
    }
}
