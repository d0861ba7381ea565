using System;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Extensions;
using Crestron.DeviceDrivers.SDK.Extensions.Network.WebSocket.Client;
using Crestron.DeviceDrivers.SDK.UI;
using Crestron.DeviceDrivers.SDK.UI.Base;
using Crestron.DeviceDrivers.SDK.UI.Metadata;
using Crestron.DeviceDrivers.SDK.Reflection;
using Crestron.SimplSharp;

namespace SOLNOTEC.BaseClass {
    public class SOLNOTECLightDevice : SOLNOTECSwitchDevice {
        /// <summary>
        /// _S starts at 1 and _T at 3000. Only writes through the H, S and T setters change Mode,
        /// so these initial values leave Mode at its enum default.
        /// </summary>
        private double _H = 0;
        private double _S = 1;
        private int _T = 3000;
        private SOLNOTECLightMode _Mode;
        private bool _isColor;
        private bool _isCCT;
        private bool _hasCCTRamp;
        /// <summary>
        /// HScale maps the 0–1 hue onto a device range of 0 to 360, and SScale keeps the
        /// SOLNOTECScale default of 0 to 100. Neither is used in this class, so subclasses call
        /// fromDevice and toDevice themselves.
        /// </summary>
        private SOLNOTECScale _HScale = new SOLNOTECScale { deviceMax = 360 };
        private SOLNOTECScale _SScale = new SOLNOTECScale();
        /// <summary>
        /// Starts at 1700 to 7000 with step 1. T is not clamped to this range anywhere here.
        /// </summary>
        private SOLNOTECRange _cct = new SOLNOTECRange { min = 1700, max = 7000 };
        private short _R;
        private short _G;
        private short _B;
        private short _W;

        public SOLNOTECLightDevice() { }

        public SOLNOTECLightMode Mode {
            get { return _Mode; }
            set { _Mode = value; }
        }

        public bool isColor {
            get { return _isColor; }
            set { _isColor = value; }
        }

        public bool isCCT {
            get { return _isCCT; }
            set { _isCCT = value; }
        }

        public bool hasCCTRamp {
            get { return _hasCCTRamp; }
            set { _hasCCTRamp = value; }
        }

        public SOLNOTECScale HScale {
            get { return _HScale; }
            set { _HScale = value; }
        }

        public SOLNOTECScale SScale {
            get { return _SScale; }
            set { _SScale = value; }
        }

        public SOLNOTECRange cct {
            get { return _cct; }
            set { _cct = value; }
        }

        public short R {
            get { return _R; }
            set { _R = value; }
        }

        public short G {
            get { return _G; }
            set { _G = value; }
        }

        public short B {
            get { return _B; }
            set { _B = value; }
        }

        public short W {
            get { return _W; }
            set { _W = value; }
        }

        /// <summary>
        /// Setting H or S switches Mode to hsv, and setting T switches it to cct, so the last
        /// property written decides Mode. RGBtoHSV writes H and S, so it also leaves Mode as hsv.
        /// </summary>
        public double H {
            get { return _H; }
            set {
                _H = value;
                Mode = SOLNOTECLightMode.hsv;
            }
        }

        public double S {
            get { return _S; }
            set {
                _S = value;
                Mode = SOLNOTECLightMode.hsv;
            }
        }

        public int T {
            get { return _T; }
            set {
                _T = value;
                Mode = SOLNOTECLightMode.cct;
            }
        }

        /// <summary>
        /// Colour wins over dimming. When isColor is true, isCCT alone picks colorHSVTunable or
        /// colorHSV, whatever isDimmable says. Otherwise isDimmable picks dimmableTunable or
        /// dimmable, and a light that is neither reports switched even when isCCT is set.
        /// </summary>
        public SOLNOTECLightCat LightCategory {
            get { 
                if (isColor) {
                    return isCCT ? SOLNOTECLightCat.colorHSVTunable : SOLNOTECLightCat.colorHSV;
                }
                else if (isDimmable) {
                    return isCCT ? SOLNOTECLightCat.dimmableTunable : SOLNOTECLightCat.dimmable;
                }
                else {
                    return SOLNOTECLightCat.switched;
                }
            }
        }

        /// <summary>
        /// The value and TT are stored before setH() runs because the override reads them from the
        /// properties, not from arguments. Reversing the order would send stale values.
        /// </summary>
        public void setH(double h, long fade) {
            onConsole?.Invoke(string.Format("{0}.setH({1}, {2})", Name, h, fade));
            H = h;
            TT = fade;

            setH();
        }

        public void setS(double s, long fade) {
            onConsole?.Invoke(string.Format("{0}.setS({1}, {2})", Name, s, fade));
            S = s;
            TT = fade;

            setS();
        }

        public void setT(int t, long fade) {
            onConsole?.Invoke(string.Format("{0}.setT({1}, {2})", Name, t, fade));
            T = t;
            TT = fade;

            setT();
        }

        public void setHSV(double h, double s, double i, long fade) {
            onConsole?.Invoke(string.Format("{0}.setHSV({1}, {2}, {3}, {4})", Name, h, s, i, fade));
            H = h;
            S = s;
            I = i;
            TT = fade;

            setHSV();
        }

        /// <summary>
        /// Mode ends as cct because T is written here.
        /// </summary>
        public void setTV(int t, double i, long fade) {
            onConsole?.Invoke(string.Format("{0}.setTV({1}, {2}, {3})", Name, t, i, fade));
            T = t;
            I = i;
            TT = fade;

            setTV();
        }

        /// <summary>
        /// Unlike the other setters, this leaves Mode and H/S untouched. Call RGBtoHSV if H and S
        /// must follow the new channels.
        /// </summary>
        public void setRGB(short r, short g, short b, long fade) {
            onConsole?.Invoke(string.Format("{0}.setRGB({1}, {2}, {3}, {4})", Name, r, g, b, fade));
            R = r;
            G = g;
            B = b;
            TT = fade;

            setRGB();
        }

        /// <summary>
        /// These hooks are empty in the base, so calling a public setter on a light without an
        /// override only logs and stores the values.
        /// </summary>
        public virtual void setH() { }

        public virtual void setS() { }

        public virtual void setT() { }

        public virtual void setHSV() { }

        public virtual void setTV() { }

        public virtual void setRGB() { }

        public virtual void setCCTUp() { }

        public virtual void setCCTDown() { }

        public virtual void setCCTStop() { }

        /// <summary>
        /// Scales hue to degrees and wraps it below 360. Chroma is I·S, x is the middle-sized
        /// component, and m is added to all three channels to lift them to the value. Example: H
        /// 0.5, S 1, I 1 gives h 180, chroma 1, and (180/60)%2 = 1, so x = 1. The h &lt; 240 branch
        /// then yields r 0, g 1, b 1, which becomes R 0, G 255, B 255.
        /// </summary>
        public static void HSVtoRGB(SOLNOTECLightDevice light) {
            light.onConsole?.Invoke(light.Name + ".HSVtoRGB()");
            double h = light.H * 360;
            h %= 360;
            double chroma = light.I * light.S;
            double x = chroma * (1 - Math.Abs((h / 60) % 2 - 1));
            double m = light.I - chroma;
            double r;
            double g;
            double b;

            if (h < 60) {
                r = chroma;
                g = x;
                b = 0;
            }
            else if (h < 120) {
                r = x;
                g = chroma;
                b = 0;
            }
            else if (h < 180) {
                r = 0;
                g = chroma;
                b = x;
            }
            else if (h < 240) {
                r = 0;
                g = x;
                b = chroma;
            }
            else if (h < 300) {
                r = x;
                g = 0;
                b = chroma;
            }
            else {
                r = chroma;
                g = 0;
                b = x;
            }

            // Scales each 0–1 channel to 0–255 and rounds with Math.Round's default, which rounds
            // halves to even.
            light.R = (short)Math.Round((r + m) * 255);
            light.G = (short)Math.Round((g + m) * 255);
            light.B = (short)Math.Round((b + m) * 255);
        }

        /// <summary>
        /// v is the largest channel and chroma is its spread from the smallest. The channel that is
        /// largest picks the hue formula, and a grey input (chroma 0) leaves hue at 0. Example: R
        /// 255, G 128, B 0 gives v 1, chroma 1 and hue 60·(0.502 % 6) ≈ 30.1, so H ≈ 0.084, S 1 and
        /// I 1.
        /// </summary>
        public static void RGBtoHSV(SOLNOTECLightDevice light) {
            light.onConsole?.Invoke(light.Name + ".RGBtoHSV()");
            double chroma, hue, v;
            double r = (double)light.R / 255;
            double g = (double)light.G / 255;
            double b = (double)light.B / 255;
            v = Math.Max(r, Math.Max(g, b));
            double m = Math.Min(r, Math.Min(g, b));
            chroma = v - m;
            hue = 0;

            if (chroma != 0) {
                if (v == r) {
                    hue = (60 * ((g - b) / chroma % 6));
                }
                else if (v == g) {
                    hue = (60 * ((b - r) / chroma + 2));
                }
                else {
                    hue = (60 * ((r - g) / chroma + 4));
                }
            }

            // The red branch gives a negative angle when b exceeds g, for example R 255, G 0, B
            // 128 yields about −30.1. Adding 360 brings it back into 0–360.
            if (hue < 0) {
                hue += 360;
            }
            
            light.H = hue / 360;
            // A black input has v 0, so S is forced to 0 here instead of dividing by zero.
            light.S = v == 0 ? 0 : chroma / v;
            light.I = v;
        }
        /// <summary>
        /// Reads the value as 0xRRGGBB: bits 16–23 are red, 8–15 green and 0–7 blue, and higher
        /// bits are ignored. Example: 0xFF8000 gives R 255, G 128, B 0.
        /// </summary>
        public static void extractRGB(SOLNOTECLightDevice light, long color) {
            light.onConsole?.Invoke(string.Format("{0}.extractRGB({1})", light.Name, color));
            light.R = (short)((color & 0xFF0000) >> 16);
            light.G = (short)((color & 0xFF00) >> 8);
            light.B = (short)(color & 0xFF);
        }

        /// <summary>
        /// Inverse of extractRGB. Each channel must be within 0–255, because a larger value would
        /// spill into the neighbouring byte when shifted and added.
        /// </summary>
        public static long createRGB(SOLNOTECLightDevice light) {
            light.onConsole?.Invoke(light.Name + ".createRGB()");
            return ((long)light.R << 16) + (light.G << 8) + light.B;
        }
    }
}
