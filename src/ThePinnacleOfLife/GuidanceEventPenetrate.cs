/*
 * Lets pointer input pass through a blocking overlay to a single chosen object. The component
 * receives pointer down, up and click on the overlay, raycasts every UI element under the pointer,
 * and re-sends the same event only to the GameObject given to SetTarget. Each of the three pointer
 * events is forwarded separately through PassEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// UGUI 击穿类
    /// </summary>
    public class GuidanceEventPenetrate : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// 黑色透明图片阻挡射线检测
        /// </summary>
        private GameObject raycastTarget;
        public void OnPointerDown(PointerEventData eventData)
        {
            PassEvent(eventData, ExecuteEvents.pointerDownHandler);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PassEvent(eventData, ExecuteEvents.pointerUpHandler);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            PassEvent(eventData, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// 设置穿透对象
        /// </summary>
        /// <param name="target"></param>
        public void SetTarget(GameObject target)
        {
            // Passing null turns off forwarding: PassEvent then finds no match and sends nothing.
            raycastTarget = target;
        }

        /// <summary>
        /// 处理穿透
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="function"></param>
        public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
            where T : IEventSystemHandler
        {
            List<RaycastResult> results = new List<RaycastResult>();
            // RaycastAll collects every UI hit under the pointer, not just the front one, so
            // objects behind the overlay can be found.
            EventSystem.current.RaycastAll(data, results);
            GameObject current = data.pointerCurrentRaycast.gameObject;
            for (int i = 0; i < results.Count; i++)
            {
                // Skips the object that first received the event, so the event is not sent back to
                // this overlay.
                if (current != results[i].gameObject)
                {
                    // 当需要射线穿透时，碰撞目标不为空并且不为射线命中对象
                    if (raycastTarget != null)
                    {
                        // Only an exact match counts; hits on any other object, including children
                        // of the target, are passed over.
                        if (results[i].gameObject == raycastTarget)
                        {
                            // 让击中的目标对象执行相关事件
                            ExecuteEvents.Execute(results[i].gameObject, data, function);
                            // Returns after the first match, so each pointer event reaches the
                            // target at most once.
                            return;
                        }
                    }
                }
            }
        }
    }
}
