using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour
{
  public Transform cubeA, cubeB;

  void Start()
  {
    // Allows no recycling and safe mode on, and logs only errors; init runs before the first tween
    // is created.
    DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

    // Cube A will go back and forth indefinitely with a 1 second duration, yo-yo style
    cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
    // Same as cubeA but using DOTween.To
    DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
  }
}
