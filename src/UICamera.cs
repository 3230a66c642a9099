/*
 * Moves the UI camera between preset anchors around a character, easing position and rotation over
 * moveDuration. Start caches each anchor's offset from the character.
 */
using KinematicCharacterController.Examples;
using System.Collections;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    [Header("相机配置")]
    public Transform[] cameraPositions;
    public Transform targetCharacter;
    [Header("移动设置")]
    public float moveDuration = 1.5f;
    [Range(0, 1)] public float rotationLerpFactor = 0.7f;
    public AnimationCurve moveCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private bool isMoving;
    private Vector3[] relativePositions; // 缓存相对角色的位置

    void Start()
    {
        CacheRelativePositions();
    }

    void CacheRelativePositions()
    {
        relativePositions = new Vector3[cameraPositions.Length];
        for (int i = 0; i < cameraPositions.Length; i++)
        {
            relativePositions[i] = cameraPositions[i].position - targetCharacter.position;
        }
    }

    public void SwitchCameraPosition(int index)
    {
        // Requests made during a move, or with an out-of-range index, are ignored.
        if (isMoving || index < 0 || index >= cameraPositions.Length) return;
        StartCoroutine(MoveCamera(index));
    }

    IEnumerator MoveCamera(int targetIndex)
    {
        isMoving = true;
        float elapsedTime = 0f;

        // 起点参数
        Vector3 startPos = transform.position;
        Quaternion startRot = transform.rotation;

        // 目标参数
        Transform target = cameraPositions[targetIndex];
        Vector3 targetRelativePos = relativePositions[targetIndex];
        Quaternion targetRot = target.rotation;

        while (elapsedTime < moveDuration)
        {
            float t = moveCurve.Evaluate(elapsedTime / moveDuration);

            // 球面插值计算位置
            Vector3 interpolatedPos = Vector3.Slerp(
                startPos - targetCharacter.position,
                targetRelativePos,
                t
            );

            // 更新相机位置（跟随角色）
            transform.position = targetCharacter.position + interpolatedPos;

            // 双重插值控制旋转
            transform.rotation = Quaternion.Slerp(
                Quaternion.Slerp(startRot, targetRot, t * rotationLerpFactor),
                targetRot,
                t * t // 二次曲线加速收尾
            );

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // 绝对最终校正（防止浮点误差）
        transform.position = target.position;
        transform.rotation = target.rotation;
        isMoving = false;
    }
}
