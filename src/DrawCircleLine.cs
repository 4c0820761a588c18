using UnityEngine;


//Draw circle or ellipse in scene view


[RequireComponent(typeof(LineRenderer))]
public class DrawCircleLine : MonoBehaviour {

    /// <summary>
    /// Must be above 0, since the angle step divides by it.
    /// </summary>
    public int segments; //number of segments in circle
    public float xradius; //radius on x axsis
    public float yradius; //radius on y axsis
    LineRenderer line;
    public Vector3 center; //Center of palnet

    private void Start()
    {
        transform.position = center; //Center of palnet

        line = gameObject.GetComponent<LineRenderer>(); //Line renderer object
        // The last point repeats the first to close the loop.
        line.positionCount = segments + 1; //number of segments is +1 because to close final segment of circle
        // Points are local, so the shape follows this object's transform.
        line.useWorldSpace = false;

        CreatePoints(); //Create all points of circle segments
    }

    void CreatePoints() //Create all points on circle segments
    {
        float x;
        float y;
        float z = 0f;

        // Starts 20° clockwise from the top. x uses sin and y uses cos.
        float angle = 20f;

        for (int i = 0; i < (segments + 1); i++)
        {
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * xradius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * yradius;

            line.SetPosition(i, new Vector3(x, y, z));

            angle += (360f / segments);
        }
    }
}
