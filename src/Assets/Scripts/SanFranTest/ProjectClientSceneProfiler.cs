using UnityEngine;

public class ProjectClientSceneProfiler : MonoBehaviour
{
    public void ProfilingProgressBar()
    {
    }
}
