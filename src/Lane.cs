/*
 * Holds references to a left and a right Curvy spline for one lane.
 */
using UnityEngine;
using FluffyUnderware.Curvy;

public class Lane : MonoBehaviour
{    
    public CurvySpline leftSpline;
    public CurvySpline rightSpline;
}
