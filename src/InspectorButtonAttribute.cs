using UnityEngine;
using System;

[AttributeUsage( AttributeTargets.Field )]

//Defines InspectorButtonAttribute class
public class InspectorButtonAttribute : PropertyAttribute {

    /// <summary>
    /// This is static and writable, but each attribute copies it into _buttonWidth when
    /// constructed, so changing it later leaves existing attributes as they are.
    /// </summary>
    public static float kDefaultButtonWidth = 80.0f;
    public readonly string MethodName; //Contains the name of the method to be called when button is pressed. "readonly" makes sure MethodName is set once.

    private float _buttonWidth = kDefaultButtonWidth; //Width of button

    public InspectorButtonAttribute(string MethodName) {
        this.MethodName = MethodName; //sets the value of MethodName to the string given to the constructor
    }

    public float ButtonWidth {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }

}
