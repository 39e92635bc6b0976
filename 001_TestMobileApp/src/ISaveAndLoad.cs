/*
 * Declares saving and loading text by file name, measuring text height at a font size and width,
 * and bell and vibration feedback.
 */
using System;

namespace TestMobileApp
{
    public interface ISaveAndLoad
    {
        void SaveText(String filename, String text);
        String LoadText(String filename);
        double GetFontDisplayHeight(String text, float fontSize, double contentWidth); 

        void PlaySoundWithBell();
        void PlayVibrate();

    }
}
