/*
 * Keeps a plans camera's field of view in step with an editable quadrangle. Each time the
 * quadrangle reports PointsChanged, its four corner points are copied into the camera's
 * CameraFieldOfView. Updates flow one way only, from the quadrangle to the field of view.
 */
using Gardalor.Config;
using Gardalor.GUI;

namespace Configurator.TabPlans
{
    internal class CameraFovToEditableQuadConnector
    {
        private readonly CameraFieldOfView _cameraFieldOfView;
        private readonly EditableQuadrangle _editableQuadrangle;

        public CameraFovToEditableQuadConnector(PlansCamera camera, EditableQuadrangle editableQuadrangle)
        {
            _cameraFieldOfView = camera.CameraFieldOfView;
            _editableQuadrangle = editableQuadrangle;
            // The subscription stays in place for the quadrangle's lifetime, so the quadrangle
            // keeps this connector alive.
            this.EditableQuadrangle.PointsChanged += PointsChanged;
        }

        public EditableQuadrangle EditableQuadrangle
        {
            get { return _editableQuadrangle; }
        }

        private void PointsChanged(object sender, System.EventArgs e)
        {
            // All four corners are copied on every change, so the field of view always matches the
            // quadrangle after the handler runs.
            this._cameraFieldOfView.TopLeftPoint = this.EditableQuadrangle.TopLeftPoint.GetPoint();
            this._cameraFieldOfView.TopRightPoint = this.EditableQuadrangle.TopRightPoint.GetPoint();
            this._cameraFieldOfView.BottomRightPoint = this.EditableQuadrangle.BottomRightPoint.GetPoint();
            this._cameraFieldOfView.BottomLeftPoint = this.EditableQuadrangle.BottomLeftPoint.GetPoint();
        }
    }
}
