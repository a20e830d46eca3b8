/*
 * Recolors a UI Graphic either from a theme entry chosen by the object's tag or from a given
 * color. The overloads differ only in taking a Component, whose Graphic is fetched, or the Graphic
 * itself. Each keeps the Graphic's current alpha as a multiplier instead of replacing it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.valmeto
{
    public static class ThemeUtil
    {
        public static void ApplyColor( Component component, UIColorTheme theme )
        {
            if( !component || !theme )return;
            
            // The lookup key is the GameObject tag, so untagged objects or tags the theme doesn't
            // list are left unchanged.
            ThemeElement element = theme.GetElement( component.tag );
            if( element == null )return;

            Color targetColor = element.Color;
            Graphic targetGraphic = component.GetComponent<Graphic>();
            // Alpha multiplies: a theme alpha of 0.5 on a graphic at 0.8 gives 0.4, and applying
            // it again compounds that to 0.2.
            targetColor.a *= targetGraphic.color.a;
            targetGraphic.color = targetColor;
        }
        
        public static void ApplyColor( Component component, Color color )
        {
            if( !component )return;

            Color targetColor = color;
            Graphic targetGraphic = component.GetComponent<Graphic>();
            targetColor.a *= targetGraphic.color.a;
            targetGraphic.color = targetColor;
        }
        
        public static void ApplyColor( Graphic graphic, UIColorTheme theme )
        {
            if( !graphic || !theme )return;
            
            ThemeElement element = theme.GetElement( graphic.tag );
            if( element == null )return;

            Color targetColor = element.Color;
            targetColor.a *= graphic.color.a;
            graphic.color = targetColor;
        }
        
        public static void ApplyColor( Graphic graphic, Color color )
        {
            if( !graphic )return;

            Color targetColor = color;
            targetColor.a *= graphic.color.a;
            graphic.color = targetColor;
        }
    }
}
