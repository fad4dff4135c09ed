using System;
using System.Collections.Generic;

namespace Gardalor.Tour
{
    /// <summary>Where a tour goes on after the operator moved the camera: round from its start, or from where it stands.</summary>
    public enum PtzTourContinueType
    {
        Cycle,
        FromCurrent
    }

    /// <summary>A PTZ tour of a channel: the presets the camera goes through in turn and how it goes on after the operator.</summary>
    [Serializable]
    public class PtzTour
    {
        private readonly List<PtzTourState> _states = new List<PtzTourState>();

        public PtzTour(string name)
        {
            Name = name;
            ContinueAfterUserPTZ = true;
        }

        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public IEnumerable<PtzTourState> States
        {
            get { return _states; }
        }

        public PtzTourContinueType ContinueType { get; set; }

        /// <summary>The tour goes on after the operator's own PTZ commands.</summary>
        public bool ContinueAfterUserPTZ { get; set; }

        /// <summary>The seconds after the operator's last command that the tour goes on.</summary>
        public int ContinueAfterTime { get; set; }

        public void AddState(PtzTourState state)
        {
            _states.Add(state);
        }

        public void InsertState(int index, PtzTourState state)
        {
            _states.Insert(index, state);
        }

        public void RemoveState(PtzTourState state)
        {
            _states.Remove(state);
        }

        public void RemoveStateAt(int index)
        {
            _states.RemoveAt(index);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A step of a tour: the preset and how long the camera stays there (ms).</summary>
    [Serializable]
    public class PtzTourState
    {
        public PtzTourState(int presetNum, int stayingInterval)
        {
            PresetNum = presetNum;
            StayingInterval = stayingInterval;
        }

        public int PresetNum { get; set; }

        public int StayingInterval { get; set; }
    }
}
