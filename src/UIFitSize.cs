/*
 * Sets the object's local scale so it stretches across the UI camera's view, with optional
 * aspect-ratio preservation; Start applies it once and SetSize can be called again. The camera and
 * UI root are static, so all instances share one lookup.
 */
using UnityEngine;

public class UIFitSize : MonoBehaviour
{
    static Camera uiCamera;
    static UIRoot root;
    public bool fitScreenX = false;
    public bool fitScreenY = false;
    public bool respectRatio = false;

    void Start()
    {
        SetSize();
    }

    public void SetSize()
    {
        // The root search only runs while the camera is unset, so a missing root is not searched
        // again once a camera is found.
        if (uiCamera == null)
        {
            GameObject uicameraObj = GameObject.FindGameObjectWithTag("UICamera");
            if (uicameraObj != null)
            {
                uiCamera = uicameraObj.GetComponent<Camera>();
            }

            for (int i = 0; i < UIRoot.list.Count; ++i)
            {
                if (LayerMask.LayerToName(UIRoot.list[i].gameObject.layer) == "UI")
                {
                    root = UIRoot.list[i];
                    break;
                }
            }
        }

        if (uiCamera != null && root != null)
        {
            Vector3 localScal = transform.localScale;

            UITexture uiTex = GetComponent<UITexture>();
            if (uiTex != null && uiTex.mainTexture != null)
            {
                localScal = new Vector3(uiTex.mainTexture.width, uiTex.mainTexture.height, 1);
            }

            // The ratio is taken before fitting, so respectRatio keeps the texture's or original
            // scale's proportions.
            float ratio = localScal.x / localScal.y;           

            if (fitScreenX)
            {
                // With aspect 1.5 and activeHeight 720, the width becomes 1082.
                localScal.x = uiCamera.aspect * root.activeHeight + 2;
            }

            if (fitScreenY)
            {
                localScal.y = root.activeHeight + 2;
            }

            if (respectRatio)
            {
                // A fitted 1082x722 with ratio 2 gives 1444 > 1082, so x becomes 1444 and the
                // scaled object covers both axes.
                if (localScal.y * ratio > localScal.x)
                {
                    localScal.x = localScal.y * ratio;
                }
                else
                {
                    localScal.y = localScal.x * (1 / ratio);
                }
            }

            transform.localScale = localScal;
        }
    }
}
