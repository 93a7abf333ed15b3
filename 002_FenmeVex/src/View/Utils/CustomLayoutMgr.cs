/*
 * Turns the conference roster into the list of remote video streams to request, and hands that
 * list to the SDK's customLayout call. OnRosterChanged stores the roster, logs it, rebuilds
 * mRosterElementList in priority order, and then runs UpdateRequiredStream. That method picks
 * sizes, priorities and qualities from local sharing state, content reception and the layout mode
 * read from DataManager. It fills any remaining slots in roster order through
 * AddLayoutElementByCnt. CheckIfNeedSendUpdateLayout2Sdk compares the result with the last list
 * and calls the service only when something changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WinRTCSDK;
using log4net;
using FenmeVex.ViewModel;
using FenmeVex.Utilities;

namespace FenmeVex.View.Utils
{
    public class CustomLayoutMgr
    {
        private RosterInfoManaged mRosterInfo;

        /// <summary>
        /// Participant id to show in the large window in non-gallery layouts; -1 means none, and
        /// the active speaker or first roster entry takes that slot. Read here only by
        /// UpdateRequiredStream, so setting it has no effect until that method runs again.
        /// </summary>
        public int mForceId = -1;

        private static ILog log = LogManager.GetLogger(typeof(CustomLayoutMgr).Name);

        private int mPollingTimeCnt = 0;
        private int mPollingCurIndex = 0;

        private int mPrevRenderVideoStreamCount = 0;
        /// <summary>
        /// Slot count in gallery mode, and one more than the count in the large-window layout; it
        /// also bounds the range checked for the active speaker.
        /// </summary>
        private static int MAX_REMOTE_NUMBER = 8;

        /// <summary>
        /// Number of unmuted roster elements found by the last UpdateRosterElementList run; reset
        /// to zero at its start.
        /// </summary>
        private int mUnMuteCount = 0;

        /// <summary>
        /// Roster elements in request order; null when there is no roster or its map is empty,
        /// which makes UpdateRequiredStream produce a null list.
        /// </summary>
        private List<RosterElementManaged> mRosterElementList;

        /// <summary>
        /// Last stream list passed to CheckIfNeedSendUpdateLayout2Sdk, kept so that an identical
        /// new list does not trigger another customLayout call; may be null.
        /// </summary>
        List<CustomLayoutElementManaged> mCurRequiredStreamList;

        public CustomLayoutMgr()
        {
            
        }

        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            // Order matters: UpdateRequiredStream reads both mRosterInfo and the list rebuilt
            // here, so the roster must be stored and the list rebuilt before the streams are
            // computed. A null roster clears the list and leads to an empty request if one was
            // sent before.
            this.mRosterInfo = rosterInfo;
            DumpRosterInfo();

            this.UpdateRosterElementList();
            this.UpdateRequiredStream();
        }

        /// <summary>
        /// Rebuilds mRosterElementList by sorting each element of elementsMap into a bucket:
        /// unmuted first, then muted ones marked isInRequired, then other muted ones, each bucket
        /// keeping the map's enumeration order. In gallery mode, with no content received or shared
        /// locally, a positive activeSpeakerPid is moved to the front when it is not already among
        /// the first MAX_REMOTE_NUMBER entries. Example: 10 elements with the speaker at index 9
        /// puts the speaker at index 0 and shifts the others down by one.
        /// </summary>
        private void UpdateRosterElementList()
        {
            this.mUnMuteCount = 0;
            if (this.mRosterInfo != null && this.mRosterInfo.elementsMap.Count > 0)
            {
                List<RosterElementManaged> unMuteElementList = new List<RosterElementManaged>();
                List<RosterElementManaged> muteInRequiredElementList = new List<RosterElementManaged>();
                List<RosterElementManaged> muteNotInRequiredElementList = new List<RosterElementManaged>();

                foreach (var pair in this.mRosterInfo.elementsMap)
                {
                    if (!pair.Value.isAudioMute)
                    {
                        unMuteElementList.Add(pair.Value);
                        this.mUnMuteCount ++;
                    }
                    else if (pair.Value.isInRequired)
                    {
                        muteInRequiredElementList.Add(pair.Value);
                    }
                    else
                    {
                        muteNotInRequiredElementList.Add(pair.Value);
                    }
                }

                // The list instance is reused across roster changes, so it is cleared rather than
                // replaced once it exists.
                if (this.mRosterElementList == null)
                {
                    this.mRosterElementList = new List<RosterElementManaged>();
                }
                else
                {
                    this.mRosterElementList.Clear();
                }

                if (unMuteElementList.Count > 0)
                {
                    this.mRosterElementList.AddRange(unMuteElementList);
                }
                if (muteInRequiredElementList.Count > 0)
                {
                    this.mRosterElementList.AddRange(muteInRequiredElementList);
                }
                if (muteNotInRequiredElementList.Count > 0)
                {
                    this.mRosterElementList.AddRange(muteNotInRequiredElementList);
                }

                if (!this.mRosterInfo.recvingVideoContent && !this.mRosterInfo.recvingPictureContent )
                {
                    if (this.mRosterInfo.activeSpeakerPid > 0 && !DataManager.GetInstance().SharingLocalContent &&
                        DataManager.GetInstance().IsLayoutIsGalleryMode)
                    {
                        bool isActiveSpeakerAddedInward = false;
                        // Only the first Math.Min(8, Count) entries count as already visible.
                        // Because of the mUnMuteCount check, the flag is never set when nobody is
                        // unmuted, so the speaker is moved to the front even if already within
                        // that range.
                        for (int i = 0; i < Math.Min(CustomLayoutMgr.MAX_REMOTE_NUMBER, this.mRosterElementList.Count); i++)
                        {
                            if (this.mRosterElementList[i].pid == this.mRosterInfo.activeSpeakerPid 
                                && mUnMuteCount > 0 )
                            {
                                isActiveSpeakerAddedInward = true;
                            }
                        }

                        if (!isActiveSpeakerAddedInward)
                        {
                            foreach (var roster in this.mRosterElementList)
                            {
							    if (roster.pid == this.mRosterInfo.activeSpeakerPid)
							    {
								    if (roster != mRosterElementList.First())
								    {
									    this.mRosterElementList.Remove(roster);
									    this.mRosterElementList.Insert(0, roster);
								    }
								    // Leaving right away is required after Remove and Insert,
								    // because continuing a foreach over a modified List throws
								    // InvalidOperationException.
								    break;
							    }
                            }
						}
					}
				}
			}
			else
			{
				// Null roster or empty map: no elements, so UpdateRequiredStream will request
				// nothing.
				this.mRosterElementList = null;
			}
        }

        /// <summary>
        /// Reads mRosterInfo without a null check, so the caller must check it first, as
        /// DumpRosterInfo does.
        /// </summary>
        private string DumpRosterElementInfo()
        {
            String dumpInfo = string.Empty;
            foreach (var pair in this.mRosterInfo.elementsMap)
            {
                dumpInfo += "\r\n pid: " + pair.Value.pid + ", deviceName: " + pair.Value.deviceName + ", deviceId: " + pair.Value.deviceId + ", isInRequired: " + pair.Value.isInRequired;
            }
            return dumpInfo;
        }

        private void DumpRosterInfo()
        {
            string s = string.Empty;
            if (mRosterInfo != null)
            {
                s += "Roster : activeSpeakerPid: " + mRosterInfo.activeSpeakerPid + ", callMode: " + mRosterInfo.callMode.ToString() + 
                                                          ", contentSenderPid: " + mRosterInfo.contentSenderPid + 
                                                          ", recvingPictureContent: " + mRosterInfo.recvingPictureContent + 
                                                          ", recvingVideoContent: " + mRosterInfo.recvingVideoContent + 
                                                          ", hasOtherParticipants: " + mRosterInfo.hasOtherParticipants + 
                                                          ", elementsMap: " + DumpRosterElementInfo();
            }
            else
            {
                s = "roster is null.";
            }

            log.Debug(s);
        }

        /// <summary>
        /// True when picture content is being received, when video content comes from a sender with
        /// a positive pid, or when local content is being shared; the last case does not need a
        /// roster.
        /// </summary>
        private bool hasContent
        {
            get
            {
                return (this.mRosterInfo != null && (this.mRosterInfo.recvingPictureContent || (this.mRosterInfo.recvingVideoContent && this.mRosterInfo.contentSenderPid > 0))) || DataManager.GetInstance().SharingLocalContent;
            }
        }

        /// <summary>
        /// Decides whether newList differs from the last requested list and, if so, sends it
        /// through the service's customLayout. The lists differ when exactly one is null, when
        /// their counts differ, or when some new item has no current item with the same pid, width,
        /// height, priority and quality. newList always becomes the current list, even when nothing
        /// is sent, and two null lists mean no call.
        /// </summary>
        private void CheckIfNeedSendUpdateLayout2Sdk(List<CustomLayoutElementManaged> newList)
        {
            bool isNeedSendUpdateLayout2Sdk = false;
            if (newList != null)
            {
                // Number of requested streams, minus the content sender's stream when video
                // content is being received; for example, 6 elements with content video gives 5.
                this.mPrevRenderVideoStreamCount = newList.Count;

                if (this.mRosterInfo != null && this.mRosterInfo.recvingVideoContent && this.mRosterInfo.contentSenderPid > 0)
                {
                    this.mPrevRenderVideoStreamCount--;
                }

                if (this.mCurRequiredStreamList == null || newList.Count != this.mCurRequiredStreamList.Count)
                {
                    isNeedSendUpdateLayout2Sdk = true;
                }
                else
                {
                    // Order does not matter here: each new item is searched for anywhere in the
                    // current list, so a reordered but otherwise equal list counts as unchanged.
                    foreach (CustomLayoutElementManaged item in newList)
                    {
                        bool isSameNewItemInCurList = false;
                        foreach (CustomLayoutElementManaged curItem in this.mCurRequiredStreamList)
                        {
                            if (item.participantId == curItem.participantId && item.height == curItem.height && item.width == curItem.width
                                && item.priority == curItem.priority && item.quality == curItem.quality)
                            {
                                isSameNewItemInCurList = true;
                                break;
                            }
                        }

                        if (!isSameNewItemInCurList)
                        {
                            isNeedSendUpdateLayout2Sdk = true;
                            break;
                        }
                    }
                }
            }
            else if (this.mCurRequiredStreamList != null)
            {
                isNeedSendUpdateLayout2Sdk = true;
            }

            this.mCurRequiredStreamList = newList;

            if (isNeedSendUpdateLayout2Sdk)
            {
                CustomLayoutInfoManaged info = new CustomLayoutInfoManaged();
                info.layoutMode = string.Empty;
                if (this.mCurRequiredStreamList != null && this.mCurRequiredStreamList.Count > 0)
                {
                    info.layoutElements = this.mCurRequiredStreamList.ToArray();

                    String allElement = "will Request Pid of streams: ";
                    foreach (var item in info.layoutElements)
                    {
                        allElement += item.participantId + ", ";
                    }

                    log.Info(allElement);
                }
                else
                {
                    // An empty array rather than null is sent, so a cleared request goes out as a
                    // layout with no elements.
                    info.layoutElements = new CustomLayoutElementManaged[0];
                    log.Info("mCurRequiredStreamList is null or Count is 0.");
                }

                VellaLix.Service.NemoServiceFactory.getNemoService().customLayout(info);
            }
        }

        

        private CustomLayoutElementManaged CreateCustomLayoutElement(int pid, int w, int h, LayoutPriorityManaged pri, 
            VideoQualityManaged qua)
        {
            return new CustomLayoutElementManaged() { width = (uint)w, height = (uint)h, participantId = (uint)pid, 
                priority = pri, quality = qua};
        }

        private CustomLayoutElementManaged CreateNormalLevelLayoutElement(int pid)
        {
            return this.CreateCustomLayoutElement(pid, 720, 
                360, CustomLayoutAttrVal.LAYOUT_PRIORITY_NORMAL, 
                CustomLayoutAttrVal.VQ_NORMAL );
        }


        /// <summary>
        /// Maps a VIDEO_DIMENSION_* constant to width and height; for example, VIDEO_DIMENSION_360
        /// gives 720x360 and VIDEO_DIMENSION_180 gives 360x180. Every element built in
        /// UpdateRequiredStream comes from here, with priority and quality passed through.
        /// </summary>
        private CustomLayoutElementManaged CreateHighLevelLayoutElement(int pid, int resolution = CustomLayoutAttrVal.VIDEO_DIMENSION_1080, 
            LayoutPriorityManaged pri = CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
            VideoQualityManaged qua = CustomLayoutAttrVal.VQ_BEST)
        {
            int horLevel = 1080;
            int verLevel = 720;

            switch (resolution)
            {
                case CustomLayoutAttrVal.VIDEO_DIMENSION_180:
                    horLevel = 360;
                    verLevel = 180;
                    break;
                case CustomLayoutAttrVal.VIDEO_DIMENSION_360:
                    horLevel = 720;
                    verLevel = 360;
                    break;
                case CustomLayoutAttrVal.VIDEO_DIMENSION_720:
                    horLevel = 1080;
                    verLevel = 720;
                    break;
                case CustomLayoutAttrVal.VIDEO_DIMENSION_1080:
                    horLevel = 1920;
                    verLevel = 1080;
                    break;
                // An unmatched constant keeps the initial 1080x720 size.
                default:
                    break;
            }

            return this.CreateCustomLayoutElement(pid, horLevel, verLevel, pri, qua);
        }
        
        /// <summary>
        /// Maximum number of streams to request: 4 while sharing local content, 8 in gallery mode,
        /// otherwise 7. Sharing takes precedence over gallery mode.
        /// </summary>
        private int GetLayoutStreamCount()
        {
            if (DataManager.GetInstance().SharingLocalContent)
            {
                return 4;
            }
            else if(DataManager.GetInstance().IsLayoutIsGalleryMode)
            {
                return CustomLayoutMgr.MAX_REMOTE_NUMBER;
            }

            return CustomLayoutMgr.MAX_REMOTE_NUMBER - 1;
        }

        /// <summary>
        /// Appends up to cnt elements for roster entries, walking mRosterElementList in order and
        /// skipping pids that were already in newList when the call started; all added elements
        /// share res, prio and qua. A null newList is created here, which is why it is passed by
        /// ref. Example: roster [A, B, C, D], with newList holding B and cnt 2, adds A and C.
        /// </summary>
        private void AddLayoutElementByCnt(int cnt, ref List<CustomLayoutElementManaged> newList,
            int res = CustomLayoutAttrVal.VIDEO_DIMENSION_360,
            LayoutPriorityManaged prio = CustomLayoutAttrVal.LAYOUT_PRIORITY_NORMAL,
            VideoQualityManaged qua = CustomLayoutAttrVal.VQ_NORMAL)
        {
            // A cnt of zero adds nothing. A negative cnt passes this check, adds one element, and
            // then the check after the decrement stops the loop.
            if (this.mRosterElementList == null || this.mRosterElementList.Count == 0
                || cnt == 0)
            {
                return;
            }

            // Snapshot of the entries present before this call; only these are checked for
            // duplicates, and elements added during this call are not compared against.
            List<CustomLayoutElementManaged> storeList = null;
            if (newList == null)
            {
                newList = new List<CustomLayoutElementManaged>();
            }
            else if (newList.Count > 0)
            {
                storeList = new List<CustomLayoutElementManaged>();
                newList.ForEach(delegate(CustomLayoutElementManaged item)
                {
                    storeList.Add(item);
                });
            }

            foreach (RosterElementManaged item in this.mRosterElementList)
            {
                bool isItemAdded = false;
                if (storeList != null && storeList.Count > 0)
                {
                    foreach (var storeItem in storeList)
                    {
                        if (storeItem.participantId == item.pid)
                        {
                            isItemAdded = true;
                            break;
                        }
                    }
                }

                if (!isItemAdded)
                {
                    newList.Add(this.CreateHighLevelLayoutElement((int)item.pid, res, prio, qua ));
                    cnt--;

                    if (cnt <= 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the list of streams to request from the current roster and layout state, then
        /// hands it to CheckIfNeedSendUpdateLayout2Sdk. Branches are checked in this order: local
        /// sharing, content reception by ContentRecvLayoutMode, gallery mode, then the single
        /// large-window layout. With no roster elements the list stays null.
        /// </summary>
        public void UpdateRequiredStream()
        {
            List<CustomLayoutElementManaged> newList = null;
            int layoutElementMaxCnt = this.GetLayoutStreamCount();

            // A non-empty mRosterElementList is only built while mRosterInfo is non-null, which
            // lets the branches below read mRosterInfo directly.
            if (this.mRosterElementList != null && this.mRosterElementList.Count > 0
                && layoutElementMaxCnt > 0)
            {
                newList = new List<CustomLayoutElementManaged>();

                // While sharing, up to 4 roster entries are requested at 360 size and normal
                // priority.
                if (DataManager.GetInstance().SharingLocalContent)
                {
                    // 发送内容
                    this.AddLayoutElementByCnt(layoutElementMaxCnt, ref newList,
                        CustomLayoutAttrVal.VIDEO_DIMENSION_360,
                        CustomLayoutAttrVal.LAYOUT_PRIORITY_NORMAL,
                        CustomLayoutAttrVal.VQ_PR_LOW);
                }
                else if (this.mRosterInfo.recvingVideoContent || this.mRosterInfo.recvingPictureContent)
                {
                    // Defaults for the small tiles while content is received; the modes below use
                    // them for entries other than the content sender and, in some modes, the
                    // speaker.
                    int defaultResolution = CustomLayoutAttrVal.VIDEO_DIMENSION_180;
                    LayoutPriorityManaged priority = CustomLayoutAttrVal.LAYOUT_PRIORITY_NORMAL;
                    VideoQualityManaged quality = CustomLayoutAttrVal.VQ_PR_LOW;
                    // Content sender first at 1080 with high priority, then the speaker at 180,
                    // then other roster entries fill what is left. Example: with gallery mode off
                    // (7 slots) and both pids positive, this gives 1 + 1 + up to 5 others;
                    // AddLayoutElementByCnt skips the two pids already added.
                    if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                    {
                        if (this.mRosterInfo.contentSenderPid > 0)
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.contentSenderPid,
                            CustomLayoutAttrVal.VIDEO_DIMENSION_1080, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                            CustomLayoutAttrVal.VQ_BEST));

                            layoutElementMaxCnt--;
                        }

                        if (this.mRosterInfo.activeSpeakerPid > 0)
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.activeSpeakerPid, defaultResolution, priority, quality));
                            layoutElementMaxCnt--;
                        }

                        this.AddLayoutElementByCnt(layoutElementMaxCnt, ref newList, defaultResolution, priority, quality);
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                    {
                        // Speaker first at 720 with best quality, content sender second at 720
                        // with VQ_PR_LOW, then others at 180.
                        if (this.mRosterInfo.activeSpeakerPid > 0)
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.activeSpeakerPid,
                                CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                                CustomLayoutAttrVal.VQ_BEST));
                            layoutElementMaxCnt--;
                        }

                        if (this.mRosterInfo.contentSenderPid > 0)
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.contentSenderPid, 
                            CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                            CustomLayoutAttrVal.VQ_PR_LOW));
                            layoutElementMaxCnt--;
                        }

                        this.AddLayoutElementByCnt(layoutElementMaxCnt, ref newList, defaultResolution, priority, quality);
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                    {
                        // Two pictures: the content sender at 1080 and one small stream for the
                        // speaker, or for the first roster entry when there is no active speaker.
                        // No other entries are added, so the counter is not used further.
                        if (this.mRosterInfo.contentSenderPid > 0)
                            {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.contentSenderPid,
                                CustomLayoutAttrVal.VIDEO_DIMENSION_1080, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                                    CustomLayoutAttrVal.VQ_BEST));

                            layoutElementMaxCnt--;
                        } 

                        if (this.mRosterInfo.activeSpeakerPid > 0 )
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.activeSpeakerPid, defaultResolution, priority, quality));
                        }
                        else
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterElementList.First().pid, defaultResolution, priority, quality));

                        }
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY)
                    {
                        // Only the content sender is requested. With no positive contentSenderPid
                        // the list stays empty and is sent as a layout with no elements if it
                        // differs from the last one.
                        if (this.mRosterInfo.contentSenderPid > 0)
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.contentSenderPid,
                            CustomLayoutAttrVal.VIDEO_DIMENSION_1080, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                            CustomLayoutAttrVal.VQ_BEST));

                            layoutElementMaxCnt--;
                        } 
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC)
                    {
                        // Both pictures use high priority and best quality: the content sender at
                        // 1080, and the speaker or first roster entry at 720.
                        if (this.mRosterInfo.contentSenderPid > 0)
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.contentSenderPid,
                                CustomLayoutAttrVal.VIDEO_DIMENSION_1080, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                                    CustomLayoutAttrVal.VQ_BEST));
                        }

                        if (this.mRosterInfo.activeSpeakerPid > 0)
                        {
                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.activeSpeakerPid, 
                                CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                                    CustomLayoutAttrVal.VQ_BEST));
                        }
                        else
                        {

                            newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterElementList.First().pid,
                                CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                                    CustomLayoutAttrVal.VQ_BEST));

                        }
                    }
                }
                else if (DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    // One remote participant gets one 720 stream; two or three get 360 at best
                    // quality; more get 360 at normal quality, up to the gallery slot count.
                    if (this.mRosterElementList.Count == 1)
                    {//发送大窗口数据
                        newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterElementList.First().pid, 
                            CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH, CustomLayoutAttrVal.VQ_BEST ));
                    }
                    else if (this.mRosterElementList.Count <= 3)
                    {
                        this.AddLayoutElementByCnt(layoutElementMaxCnt, ref newList, 
                                CustomLayoutAttrVal.VIDEO_DIMENSION_360, CustomLayoutAttrVal.LAYOUT_PRIORITY_NORMAL,
                                    CustomLayoutAttrVal.VQ_BEST);
                    }
                    else
                    {
                        // 发送360P
                        this.AddLayoutElementByCnt(layoutElementMaxCnt, ref newList,
                                CustomLayoutAttrVal.VIDEO_DIMENSION_360, CustomLayoutAttrVal.LAYOUT_PRIORITY_NORMAL,
                                    CustomLayoutAttrVal.VQ_NORMAL);
                    }
                }
                else
                {
                    // 小窗口 优先级提高
                    if (this.mForceId != -1)
                    {
                        // The large window is chosen in this order: mForceId when set, else the
                        // active speaker, else the first roster entry; each case uses one slot.
                        newList.Add(this.CreateHighLevelLayoutElement(this.mForceId,
                            CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                            CustomLayoutAttrVal.VQ_BEST));

                        layoutElementMaxCnt--;
                    }
                    else if (this.mRosterInfo.activeSpeakerPid > 0)
                    {
                        newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterInfo.activeSpeakerPid,
                            CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                            CustomLayoutAttrVal.VQ_BEST));

                        layoutElementMaxCnt--;
                    }
                    else
                    {
                        newList.Add(this.CreateHighLevelLayoutElement((int)this.mRosterElementList.First().pid,
                            CustomLayoutAttrVal.VIDEO_DIMENSION_720, CustomLayoutAttrVal.LAYOUT_PRIORITY_HIGH,
                            CustomLayoutAttrVal.VQ_BEST));
                        layoutElementMaxCnt--;
                    }

                    // Remaining slots are filled at 180 size and low quality; the large-window pid
                    // is skipped if it appears in the roster, since it is already in newList.
                    this.AddLayoutElementByCnt(layoutElementMaxCnt, ref newList,
                        CustomLayoutAttrVal.VIDEO_DIMENSION_180,
                        CustomLayoutAttrVal.LAYOUT_PRIORITY_NORMAL,
                        CustomLayoutAttrVal.VQ_PR_LOW);
                }
            }
            // Runs even when newList is null, so losing all roster elements clears a request that
            // was sent before.
            this.CheckIfNeedSendUpdateLayout2Sdk(newList);
        }
    }
}
