// Stand-in for Unity ML-Agents (not available here): collects an agent's observations; no model reads them.
using System.Collections.Generic;

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        readonly List<float> observations = new List<float>();

        internal VectorSensor()
        {
        }

        public void AddObservation(float observation)
        {
            observations.Add(observation);
        }
    }
}
