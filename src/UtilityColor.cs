/*
 * Converts colours between RGB and HSV, with both carried in a Unity Color, and lightens Color32
 * values toward white. HSVToRGB takes hue in degrees plus saturation, brightness and alpha in 0–1.
 * RGBToHSV returns hue in degrees in r, saturation in g and value in b, so its output can feed
 * HSVToRGB. GetDanColor picks a base colour by range and lightens it halfway with BrightColor.
 */
using UnityEngine;
using System;

public static class UtilityColor
{
    public static Color HSVToRGB( float hue, float saturation, float brightness, float alpha )
    {
        Color rgb = Color.white;
        // The fraction of hue is dropped before the modulo, and negatives wrap: -30 becomes 330.
        hue = ( int )hue % 360;
        if ( hue < 0 ){ hue += 360; }
        // Out-of-range saturation, brightness and alpha are clamped to 0–1 rather than rejected.
        if ( saturation < 0 ){ saturation = 0; }
        if ( brightness < 0 ){ brightness = 0; }
        if ( alpha < 0 ){ alpha = 0; }
        if ( saturation > 1 ){ saturation = 1; }
        if ( brightness > 1 ){ brightness = 1; }
        if ( alpha > 1 ){ alpha = 1; }

        // Hueを0から6の間に正規化
        int i = ( int )( hue / 60 );
        // i is the 60-degree sector (0–5) and f the position within it. For example, hue 90 with
        // s=1 and v=1 gives i=1 and f=0.5, so r=0.5, g=1, b=0.
        float f = hue / 60 - i;

        float low = brightness * ( 1 - saturation );
        float middle1 = brightness * ( 1 - f * saturation );
        float middle2 = brightness * ( 1 - ( 1 - f ) * saturation );

        rgb.a = alpha;

        switch ( i )
        {
        case 0:
                rgb.r = brightness;
                rgb.g = middle2;
                rgb.b = low;
                break;

        case 1:
                rgb.r = middle1;
                rgb.g = brightness;
                rgb.b = low;
                break;

        case 2:
                rgb.r = low;
                rgb.g = brightness;
                rgb.b = middle2;
                break;

        case 3:
                rgb.r = low;
                rgb.g = middle1;
                rgb.b = brightness;
                break;

        case 4:
                rgb.r = middle2;
                rgb.g = low;
                rgb.b = brightness;
                break;

        case 5:
                rgb.r = brightness;
                rgb.g = low;
                rgb.b = middle1;
                break;
        }

        return rgb;
    }

    public static Color RGBToHSV( float r, float g, float b, float a )
    {
        Color hsv = Color.white;
        float max;
        float min;

        // Sorts the channels descending while c tracks where each came from, so c[0] names the
        // largest. On ties the earlier channel (r, then g, then b) stays first.
        int[] c = { 0, 1, 2 };
        float[] ct = { r, g, b };
        for( int i = 0; i < 3; i++ )
        {
            for( int j = i + 1; j < 3; j++ )
            {
                if ( ct[ i ] < ct[ j ] )
                {
                    float tmp = ct[ i ];
                    ct[ i ] = ct[ j ];
                    ct[ j ] = tmp;
                    int d = c[ i ];
                    c[ i ] = c[ j ];
                    c[ j ] = d;
                }
            }
        }
        max = ct[ 0 ];
        min = ct[ 2 ];

        hsv.a = a;
        hsv.b = max; // value
        float delta = max - min;
        if ( max == 0f )
        {
            hsv.g = 0f; // saturation
        }
        else
        {
            hsv.g = delta / max; // saturation
        }
        // Grey (max equals min) gets hue 0. Otherwise hue is measured from the max channel's
        // sector: r=1, g=0.5, b=0 gives delta 1 and 60*0.5 = 30.
        if ( delta == 0f )
        {
            hsv.r = 0f; // hue
        }
        else
        {
            switch( c[ 0 ] )
            {
            case 0:
                hsv.r = 60f * ( ( g - b ) / delta ); // hue
                break;
            case 1:
                hsv.r = 60f * ( 2f + ( b - r ) / delta ); // hue
                break;
            case 2:
                hsv.r = 60f * ( 4f + ( r - g ) / delta ); // hue
                break;
            }
        }
        // Red-max colours with b above g come out negative: r=1, g=0, b=0.5 gives -30, wrapped to
        // 330.
        if ( hsv.r < 0 ){ hsv.r += 360; }

        return hsv;
    }

    /// <summary>
    /// Moves each RGB channel toward 255 by the fraction adjustBright and keeps alpha; 0 leaves the
    /// colour as is and 1 gives white. The float result is truncated: 0x66 (102) at 0.5 gives 102 +
    /// 153*0.5 = 178.5, stored as 178.
    /// </summary>
    public static Color32 BrightColor( float adjustBright, Color32 color )
    {
        Func<Byte,Byte> Bright = delegate(Byte c)
            {
                return (Byte)( c + ( ( 255 - c ) * adjustBright ) );
            };

        return new Color32( Bright( color.r ), Bright( color.g ), Bright( color.b ), color.a );
    }

    /// <summary>
    /// The ranges are below -5, -5 to -3, -2 to 0, 1 to 3, and 4 or more; each maps to one base
    /// colour lightened by 0.5.
    /// </summary>
    public static Color32 GetDanColor( int dan )
    {
        if      ( dan < -5 )
        {
            return BrightColor( 0.5f, new Color32( 0x99, 0x99, 0x99, 0xff ) );
        }
        else if ( dan < -2 )
        {
            return BrightColor( 0.5f, new Color32( 0x00, 0xa9, 0x00, 0xff ) );
        }
        else if ( dan <  1 )
        {
            return BrightColor( 0.5f, new Color32( 0x66, 0x66, 0xff, 0xff ) );
        }
        else if ( dan <  4 )
        {
            return BrightColor( 0.5f, new Color32( 0xdd, 0xcc, 0x00, 0xff ) );
        }

        return BrightColor( 0.5f, new Color32( 0xee, 0x00, 0x00, 0xff ) );
    }
}
