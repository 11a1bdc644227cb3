// Stand-in for UnityEngine's Matrix4x4 (Unity engine math; rotation/scale part only is used).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        // Row-major 3x3 linear part and a translation; enough for TRS, inverse and MultiplyVector.
        private float _m00, _m01, _m02, _m10, _m11, _m12, _m20, _m21, _m22;
        private Vector3 _t;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 cx = q * new Vector3(s.x, 0f, 0f);
            Vector3 cy = q * new Vector3(0f, s.y, 0f);
            Vector3 cz = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4
            {
                _m00 = cx.x, _m01 = cy.x, _m02 = cz.x,
                _m10 = cx.y, _m11 = cy.y, _m12 = cz.y,
                _m20 = cx.z, _m21 = cy.z, _m22 = cz.z,
                _t = pos,
            };
        }

        public Matrix4x4 inverse
        {
            get
            {
                float det = _m00 * (_m11 * _m22 - _m12 * _m21) - _m01 * (_m10 * _m22 - _m12 * _m20) + _m02 * (_m10 * _m21 - _m11 * _m20);
                if (Math.Abs(det) < 1e-12f)
                {
                    return default;
                }
                float inv = 1f / det;
                var m = new Matrix4x4
                {
                    _m00 = (_m11 * _m22 - _m12 * _m21) * inv,
                    _m01 = (_m02 * _m21 - _m01 * _m22) * inv,
                    _m02 = (_m01 * _m12 - _m02 * _m11) * inv,
                    _m10 = (_m12 * _m20 - _m10 * _m22) * inv,
                    _m11 = (_m00 * _m22 - _m02 * _m20) * inv,
                    _m12 = (_m02 * _m10 - _m00 * _m12) * inv,
                    _m20 = (_m10 * _m21 - _m11 * _m20) * inv,
                    _m21 = (_m01 * _m20 - _m00 * _m21) * inv,
                    _m22 = (_m00 * _m11 - _m01 * _m10) * inv,
                };
                m._t = -m.MultiplyVector(_t);
                return m;
            }
        }

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            _m00 * v.x + _m01 * v.y + _m02 * v.z,
            _m10 * v.x + _m11 * v.y + _m12 * v.z,
            _m20 * v.x + _m21 * v.y + _m22 * v.z);
    }
}
