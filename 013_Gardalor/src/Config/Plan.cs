using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Gardalor.Config
{
    public partial class CommonConfig
    {
        /// <summary>The configuration has plans.</summary>
        public bool PlansExist()
        {
            return Plans != null && Plans.Count > 0;
        }

        public Plan GetPlanById(Guid planId)
        {
            return Plans == null ? null : Plans.FirstOrDefault(p => p.Id == planId);
        }
    }

    public partial class UserGroup
    {
        /// <summary>The plans that the group's users may not open.</summary>
        public List<Guid> ForbiddenPlans { get; set; } = new List<Guid>();
    }

    /// <summary>
    /// A floor plan of the configuration: its image (by ImageId, the images are stored apart), its size and scale,
    /// the cameras, sensors and relays placed on it, the links to other plans, and its place in the tree of plans.
    /// The elements of a plan are numbered within it.
    /// </summary>
    [Serializable]
    public class Plan
    {
        public List<PlansCamera> cameras = new List<PlansCamera>();

        public List<PlansCoordLink> coord_links = new List<PlansCoordLink>();

        public double scaleLengthFactor = 1;

        public double scaleWidthFactor = 1;

        public Plan()
        {
            Id = Guid.NewGuid();
            ImageId = Guid.NewGuid();
            Children = new List<Guid>();
            Sensors = new List<PlansCameraSensor>();
            Relays = new List<PlansCameraRelay>();
            ScaleFactor = 1;
        }

        public Plan(string name)
            : this()
        {
            Name = name;
        }

        public Guid Id { get; set; }

        public Guid ImageId { get; set; }

        public string Name { get; set; }

        /// <summary>The plan above this one (Guid.Empty for the root plan).</summary>
        public Guid Parent { get; set; }

        /// <summary>The ids of the plans under this one.</summary>
        public List<Guid> Children { get; set; }

        public List<PlansCameraSensor> Sensors { get; set; }

        public List<PlansCameraRelay> Relays { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double ScaleFactor { get; set; }

        public int CamerasCount
        {
            get { return cameras.Count; }
        }

        public int CoordLinksCount
        {
            get { return coord_links.Count; }
        }

        public int ChildrenCount
        {
            get { return Children.Count; }
        }

        public void AddCamera(double abscissa, double ordinata, Guid planId, Guid channelId, CameraFieldOfView fieldOfView)
        {
            cameras.Add(new PlansCamera
            {
                id = NextElementId(),
                plan_id = planId,
                channel_id = channelId,
                abscissa = abscissa,
                ordinata = ordinata,
                CameraFieldOfView = fieldOfView ?? new CameraFieldOfView()
            });
        }

        /// <summary>The camera of that number on the plan, or null.</summary>
        public PlansCamera GetCameraById(int id)
        {
            return cameras.FirstOrDefault(c => c.id == id);
        }

        /// <summary>The camera of that channel on the plan, or null.</summary>
        public PlansCamera GetCameraById(Guid channelId)
        {
            return cameras.FirstOrDefault(c => c.channel_id == channelId);
        }

        public void DeleteCamera(int id)
        {
            cameras.RemoveAll(c => c.id == id);
        }

        public void DeleteCamera(Guid channelId)
        {
            cameras.RemoveAll(c => c.channel_id == channelId);
        }

        public void CameraSetNewCoords(double abscissa, double ordinata, int id)
        {
            var camera = GetCameraById(id);
            if (camera == null)
                return;
            camera.abscissa = abscissa;
            camera.ordinata = ordinata;
        }

        public void SetChannelForCamera(int id, Guid channelId)
        {
            var camera = GetCameraById(id);
            if (camera != null)
                camera.channel_id = channelId;
        }

        public PlansCameraSensor CreateSensor(double abscissa, double ordinata, Guid planId, Guid channelId, string name, int inputNumber)
        {
            var sensor = new PlansCameraSensor { id = NextElementId(), abscissa = abscissa, ordinata = ordinata, PlanId = planId, ChannelId = channelId, Name = name, InputNumber = inputNumber };
            Sensors.Add(sensor);
            return sensor;
        }

        public PlansCameraRelay CreateRelay(double abscissa, double ordinata, Guid planId, Guid channelId, string name, int outputNumber)
        {
            var relay = new PlansCameraRelay { id = NextElementId(), abscissa = abscissa, ordinata = ordinata, PlanId = planId, ChannelId = channelId, Name = name, OutputNumber = outputNumber };
            Relays.Add(relay);
            return relay;
        }

        /// <summary>Adds a link to the target plan (Guid.Empty until it is chosen) whose twin on that plan is id2.</summary>
        public void AddCoordLink(double abscissa, double ordinata, Guid targetPlan, int id2, double distance)
        {
            coord_links.Add(new PlansCoordLink { id = NextElementId(), abscissa = abscissa, ordinata = ordinata, target_plan = targetPlan, id2 = id2, distance = distance });
        }

        public PlansCoordLink FindCoordLinkById(int id)
        {
            return coord_links.FirstOrDefault(l => l.id == id);
        }

        public void SetPlanForCoordLink(int id, Guid targetPlan, int id2, double distance)
        {
            var link = FindCoordLinkById(id);
            if (link == null)
                return;
            link.target_plan = targetPlan;
            link.id2 = id2;
            link.distance = distance;
        }

        public void DeleteCoordLink(int id)
        {
            coord_links.RemoveAll(l => l.id == id);
        }

        /// <summary>Removes the link that is the twin of the link of that number on the other plan.</summary>
        public void DeleteSecondCoordLink(int id)
        {
            coord_links.RemoveAll(l => l.id2 == id);
        }

        private int NextElementId()
        {
            var ids = cameras.Select(c => c.id).Concat(coord_links.Select(l => l.id)).Concat(Sensors.Select(s => s.id))
                .Concat(Relays.Select(r => r.id));
            return ids.DefaultIfEmpty(0).Max() + 1;
        }
    }

    /// <summary>A camera placed on a plan: where, turned how, with its field of view.</summary>
    [Serializable]
    public class PlansCamera : ICloneable
    {
        public int id;
        public Guid plan_id;
        public Guid channel_id;
        public double abscissa;
        public double ordinata;
        public double angle;

        public CameraFieldOfView CameraFieldOfView { get; set; } = new CameraFieldOfView();

        public object Clone()
        {
            var copy = (PlansCamera)MemberwiseClone();
            copy.CameraFieldOfView = CameraFieldOfView == null ? null : (CameraFieldOfView)CameraFieldOfView.Clone();
            return copy;
        }
    }

    /// <summary>The area of a plan that a camera sees: four corners on the plan.</summary>
    [Serializable]
    public class CameraFieldOfView : ICloneable
    {
        public Point TopLeftPoint { get; set; }
        public Point TopRightPoint { get; set; }
        public Point BottomRightPoint { get; set; }
        public Point BottomLeftPoint { get; set; }
        public bool IsVisible { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>A camera's input or output placed on a plan.</summary>
    [Serializable]
    public abstract class PlansUserControl : ICloneable, System.ComponentModel.INotifyPropertyChanged
    {
        public int id;
        public double abscissa;
        public double ordinata;
        public double angle;
        public double width;
        public double height;

        public Guid PlanId { get; set; }
        private Guid _channelId;

        /// <summary>The camera it belongs to; a change is told (the older plans editor moves its tree node).</summary>
        public Guid ChannelId
        {
            get { return _channelId; }
            set
            {
                if (_channelId == value)
                    return;
                _channelId = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ChannelId)));
            }
        }

        public string Name { get; set; }

        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>A sensor (a camera's input) on a plan.</summary>
    [Serializable]
    public class PlansCameraSensor : PlansUserControl
    {
        public int InputNumber { get; set; }
    }

    /// <summary>A relay (a camera's output) on a plan.</summary>
    [Serializable]
    public class PlansCameraRelay : PlansUserControl
    {
        public int OutputNumber { get; set; }
    }

    /// <summary>A link from a plan to another one (target_plan) where its twin (id2) stands; distance between them.</summary>
    [Serializable]
    public class PlansCoordLink : ICloneable
    {
        public int id;
        public int id2;
        public Guid target_plan;
        public double abscissa;
        public double ordinata;
        public double distance;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
