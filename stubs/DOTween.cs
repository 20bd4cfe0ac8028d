// Stand-in for DOTween's animation component: nothing moves; the host signals an animation's end.
namespace DG.Tweening
{
    public class DOTweenAnimation : UnityEngine.Component
    {
        public string id;
        public bool isPlaying { get; private set; }
        public void DORestartById(string id) => isPlaying |= id == this.id;
        public void DORewind() => isPlaying = false;
    }
}
