/*
 * Sets one shader tint on every material of the cached child renderers and of an extra list of
 * mesh renderers, and, once refreshing is on, eases that tint back toward white each frame.
 * FindRenders must run before a tint can reach the children, because the cache starts as an empty
 * array.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderModify : MonoBehaviour
{
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    [Header("Render Modify")]
    public bool _RefreshShader = false;
    [SerializeField] private float _refreshSpeed = 4.5f;
    public List<MeshRenderer> _dynamicObjRenders = new List<MeshRenderer>();
    private Renderer[] _renders = new Renderer[0];
    private Color _currentTint = Color.white;

    private void Update()
    {
        // lerps the tint back to white.
        if (!_RefreshShader) return;

        // The lerp factor is speed times frame time: at 4.5 and a 0.02 s frame, each frame closes
        // about 9% of the remaining gap to white.
        _currentTint = Color.Lerp(_currentTint, Color.white, _refreshSpeed * Time.deltaTime);
        Apply_Tint();
    }

    public void FindRenders() => _renders = GetComponentsInChildren<Renderer>(true);

    public void Tint_Shader(Color _color)
    {
        _currentTint = _color;
        Apply_Tint();
    }

    public void Enable_RefreshShader() => _RefreshShader = true;

    private void Apply_Tint()
    {
        foreach (Renderer _render in _renders) Apply_Tint(_render);
        foreach (MeshRenderer _render in _dynamicObjRenders) Apply_Tint(_render);
    }

    private void Apply_Tint(Renderer _render)
    {
        if (!_render) return;

        foreach (Material _material in _render.materials) _material.SetColor(_TINT, _currentTint);
    }
}
