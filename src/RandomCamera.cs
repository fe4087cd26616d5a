/*
 * Moves the camera along a four-point curve that keeps extending with new random points, looking
 * at a target placed on the first logo. Start builds the path, one marker per point and the target
 * position. Update advances a fraction along the path. After flightTime seconds it releases the
 * cube and game rigidbodies with a random spin, then eases the camera and target toward the second
 * logo and a fixed resting spot.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class RandomCamera : MonoBehaviour
{
    public float speed = 2f;

    public Transform _target;

    public Transform quabetixLogo;

    public Transform gameLogo;

    private float wanderTime = 2f;

    private float flightTime = 4f;

    private Transform[] markers = new Transform[4];

    private Vector3[] path = new Vector3[4];

    private float fraction;

    private float _speed;

    private float boundary = 2 / 3f;

    private bool godown;

    public Transform quabetix;

    public Transform cubes;

    public Transform games;

    public virtual void Start()
    {
        int i = 0;
        while (i < path.Length)
        {
            if (i < 10)
            {
                path[i] = new Vector3(0, 1.48f, -1);
            }
            else
            {
                path[i] = this.RandomPoint();
            }
            GameObject marker = new GameObject();
            marker.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            marker.transform.position = path[i];
            markers[i] = marker.transform;
            i++;
        }
        this._speed = (speed / this.GetPathLength());
        this._target.position = quabetixLogo.position;
    }

    public virtual void Update()
    {
        if (Time.time < flightTime)
        {
            this.transform.position = iTween.PointOnPath(path, fraction);
            this.transform.LookAt(_target);
            this.fraction += (Time.deltaTime * this._speed);
            if (this.fraction > boundary)
            {
                // Past two thirds the path window slides forward: the current position becomes the
                // second point and a new random point becomes the last. Resetting fraction to 1/3
                // puts the camera back near that second point.
                path[0] = path[1];
                path[1] = this.transform.position;
                path[2] = path[3];
                path[3] = this.RandomPoint();
                this.fraction = (1 / 3f);
                // Fraction per second is speed divided by path length, so the camera covers about
                // speed units per second. For example, speed 2 on a 4-unit path gives 0.5 per
                // second.
                this._speed = (speed / this.GetPathLength());
                this.SetMarkers();
            }
        }
        else if (this.godown == false)
        {
            // Runs once, guarded by godown. Every child of cubes and games must have a Rigidbody,
            // which is made dynamic, woken and spun randomly.
            foreach (Transform cube in cubes)
            {
                cube.GetComponent<Rigidbody>().isKinematic = false;
                cube.GetComponent<Rigidbody>().WakeUp();
                cube.GetComponent<Rigidbody>().angularVelocity = (UnityEngine.Random.onUnitSphere * 1f);
            }
            foreach (Transform game in games)
            {
                game.GetComponent<Rigidbody>().isKinematic = false;
                game.GetComponent<Rigidbody>().WakeUp();
                game.GetComponent<Rigidbody>().angularVelocity = (UnityEngine.Random.onUnitSphere * 1f);
            }
            this.godown = true;
        }
        if (this.godown == true)
        {
            // Lerping by deltaTime*2 each frame closes that share of the remaining gap, easing
            // toward the goal without exactly reaching it.
            this._target.position = Vector3.Lerp(this._target.position, gameLogo.position, (Time.deltaTime * 2));
            this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0, 0.48f, -1.5f), (Time.deltaTime * 2));
            this.transform.LookAt(_target);
        }
    }

    public virtual void SetMarkers()
    {
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i].position = path[i];
        }
    }

    public virtual float GetPathLength()
    {
        float len = 0;
        for (int i = 1; i < path.Length; i++)
        {
            len += Vector3.Distance(path[i - 1], path[i]);
        }
        return len;
    }

    public virtual Vector3 RandomPoint()
    {
        // Before wanderTime new points fall in a box near the start; afterwards every new point is
        // one fixed spot, so the path converges there.
        if (Time.time < wanderTime)
        {
            float xx = UnityEngine.Random.Range(-0.5f, 0.5f);
            float yy = UnityEngine.Random.Range(1.18f, 1.78f);
            float zz = UnityEngine.Random.Range(-0.3f, -1);
            return new Vector3(xx, yy, zz);
        }
        else
        {
            return new Vector3(0, 0, -1f);
        }
    }
}
