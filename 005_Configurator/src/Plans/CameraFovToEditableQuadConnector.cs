/*
 * Keeps a camera's field of view on a plan in step with an editable quadrangle. The constructor
 * subscribes to the quadrangle's PointsChanged event, and each change copies its four corners into
 * the camera's field-of-view object. Data flows one way only, from the quadrangle to the camera.
 */
using System;
using Gardalor.Config;
using Gardalor.GUI;

namespace Configurator.Plans
{
    class CameraFovToEditableQuadConnector
    {
        private readonly CameraFieldOfView _cameraFieldOfView;
        private readonly EditableQuadrangle _editableQuadrangle;

        public CameraFovToEditableQuadConnector(PlansCamera camera, EditableQuadrangle editableQuadrangle)
        {
            // The field-of-view object is read once here, so all later corner writes go to this
            // same instance.
            _cameraFieldOfView = camera.CameraFieldOfView;
            _editableQuadrangle = editableQuadrangle;
            EditableQuadrangle.PointsChanged += PointsChanged;
        }

        public EditableQuadrangle EditableQuadrangle
        {
            get { return _editableQuadrangle; }
        }

        private void PointsChanged(object sender, EventArgs e)
        {
            _cameraFieldOfView.TopLeftPoint = EditableQuadrangle.TopLeftPoint.GetPoint();
            _cameraFieldOfView.TopRightPoint = EditableQuadrangle.TopRightPoint.GetPoint();
            _cameraFieldOfView.BottomRightPoint = EditableQuadrangle.BottomRightPoint.GetPoint();
            _cameraFieldOfView.BottomLeftPoint = EditableQuadrangle.BottomLeftPoint.GetPoint();
        }
    }
}
