// Stand-in for Unity ML-Agents (not available here): an agent with no trained model, driven by its heuristic each fixed step while enabled.
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace Unity.MLAgents
{
    public class Agent : MonoBehaviour
    {
        /// <summary>
        /// The action buffer is fixed at three values in this stub, unlike ML-Agents, where its
        /// size comes from the agent's behavior parameters.
        /// </summary>
        const int ActionSize = 3;

        readonly float[] actions = new float[ActionSize];
        bool initialized;
        bool episodeBegun;
        float reward;

        public virtual void Initialize()
        {
        }

        public virtual void CollectObservations(VectorSensor sensor)
        {
        }

        public virtual void OnActionReceived(float[] vectorAction)
        {
        }

        public virtual void Heuristic(float[] actionsOut)
        {
        }

        public virtual void OnEpisodeBegin()
        {
        }

        public void SetReward(float reward)
        {
            this.reward = reward;
        }

        public void EndEpisode()
        {
            episodeBegun = false;
        }

        void FixedUpdate()
        {
            if (!initialized)
            {
                initialized = true;
                Initialize();
            }
            if (!episodeBegun)
            {
                episodeBegun = true;
                reward = 0f;
                OnEpisodeBegin();
            }
            CollectObservations(new VectorSensor());
            Heuristic(actions);
            OnActionReceived(actions);
        }
    }
}
