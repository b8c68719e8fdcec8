using Configuration;
using System;
using System.Collections.Generic;

namespace App.Scenery
{
    /// <summary>
    /// OpenSession로 최초 GameSession을 얻습니다.
    /// </summary>
    public sealed class StartupEvent : INamed
    {
        #region INamed 멤버

        /// <summary>
        /// Every GetName result is both the UploadQueue key and the request path, so packages of
        /// one type are batched together. This type has no fields; the name alone is the message.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.TZ();
        }
        #endregion
    }

    /// <summary>
    /// 게임 진영 (개발, 서비스) 별 ApiKey와 UserKey정보를 입력하고 OpenSession과 함께 보냅니다.
    /// </summary>
    public sealed class AuthRequestEvent : INamed
    {
        /// <summary>
        /// 게임 아이디 알파벳 대소문자 또는 숫자만으로 구성
        /// </summary>
        [Behaviors.JsonMember("nw")]
        public string Network;

        /// <summary>
        /// 서비스 토큰 값
        /// </summary>
        [Behaviors.JsonMember("tok")]
        public string Token;

        /// <summary>
        /// JsonMember keys are the wire names. Renaming a C# field leaves the output unchanged, but
        /// changing a key changes what is sent.
        /// </summary>
        [Behaviors.JsonMember("act")]
        public string Action;

        #region INamed 멤버

        public string GetName()
        {
            return Text2.Messages2.Tz();
        }
        #endregion
    }

    /// <summary>
    /// 게임 종료 시 게임 세션을 닫는 기능.
    /// CloseSession로 최초 발급된 게임 세션을 종료합니다.
    /// </summary>
    public sealed class ShutdownEvent : INamed
    {
        #region INamed 멤버

        /// <summary>
        /// No fields; only the name is sent.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tA();
        }
        #endregion
    }

    /// <summary>
    /// 결제 영수증을 서버가 직접 검증 하도록 하는 패킷.
    /// </summary>
    public sealed class PaymentEvent : INamed
    {
        #region INamed 멤버

        /// <summary>
        /// Paid is a string, so the receipt JSON is sent as quoted text inside data rather than as
        /// a nested object.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.ta();
        }
        #endregion

        /// <summary>
        /// 결제의 영수증 JSON 문자열
        /// </summary>
        [Behaviors.JsonMember("paid")]
        public string Paid;
    }

    /// <summary>
    /// 게임 종료 과정에서 시스템 에러가 발생했을때 경고 창을 표시하고 강제 종료한다.
    /// 발생한 오류의 세부 데이터를 전송할 수 있다.
    /// </summary>
    public sealed class SecurityEvent : INamed
    {
        /// <summary>
        /// 오류 단계
        /// </summary>
        [Behaviors.JsonMember("sec")]
        public string Seconds;

        /// <summary>
        /// 표시할 메시지 내용
        /// undefined일 경우 오류 단계에 맞춰서 자동으로 생성 됨.
        /// </summary>
        [Behaviors.JsonMember("msg")]
        public string Message;

        /// <summary>
        /// =============================================
        /// 오류 정보 내용
        /// {url:<네트워크 URL>, code:<오류코드>, trace:<Exception Trace>}
        /// http 네트워크 오류일 경우 url / code     존재
        /// DB 오류일 경우                  code     존재
        /// Exception일 경우                trace    존재
        /// NullReferenceException일 경우   NullRef  존재
        /// =============================================
        /// 
        /// 
        /// undefined일 경우 빈 오브젝트로 치환됨.
        /// </summary>
        [Behaviors.JsonMember("nfo")]
        public string Info;

        #region INamed 멤버

        /// <summary>
        /// Info is a string as well. The url/code/trace object described above has to be serialized
        /// by the caller, and it is sent as text.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tB();
        }
        #endregion
    }

    /// <summary>
    /// 클라이언트의 스펙 정보
    /// </summary>
    public sealed class SystemInfoEvent : INamed
    {
        /// <summary>
        /// 클라이언트가 실행중인 OS와 버전 정보
        /// </summary>
        [Behaviors.JsonMember("os")]
        public string OperatingSystem;

        /// <summary>
        /// 클라이언트 CPU 설명 문자열
        /// </summary>
        [Behaviors.JsonMember("cput")]
        public string CpuType;

        /// <summary>
        /// 클라이언트 CPU 코어 갯수
        /// </summary>
        [Behaviors.JsonMember("cpuc")]
        public int CpuCores;

        /// <summary>
        /// 클라이언트 GPU 설명 문자열
        /// </summary>
        [Behaviors.JsonMember("gfx")]
        public string Graphics;

        /// <summary>
        /// 클라이언트 메모리 용량
        /// </summary>
        [Behaviors.JsonMember("mem")]
        public int MemoryMb;

        /// <summary>
        /// 클라이언트 기종 설명 문자열. 빌합피씨, 갤럭시s2 등...
        /// </summary>
        [Behaviors.JsonMember("mod")]
        public string Model;

        /// <summary>
        /// 기타 정의되지 않은 디바이스 정보를 포함.
        /// </summary>
        [Behaviors.JsonMember("ext")]
        public IDictionary<string, string> Extras;

        #region INamed 멤버

        /// <summary>
        /// Extras is sent as a key/value map of strings. MemoryMb is an int count of megabytes.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tb();
        }
        #endregion
    }

    /// <summary>
    /// 기타 정의하지 못한 로그가 들어가는 패킷
    /// </summary>
    public sealed class GameplayEvent : INamed
    {
        /// <summary>
        /// 이벤트 식별 문자열
        /// </summary>
        [Behaviors.JsonMember("evt")]
        public string EventKind;

        /// <summary>
        /// 로그 시점의 유저 레벨
        /// </summary>
        [Behaviors.JsonMember("lv")]
        public long Level;

        /// <summary>
        /// 유저 게임머니 잔고
        /// </summary>
        [Behaviors.JsonMember("sc")]
        public long Score;

        /// <summary>
        /// 유저 유료 결제 머니 잔고
        /// </summary>
        [Behaviors.JsonMember("hc")]
        public long HitCount;

        /// <summary>
        /// 전투력
        /// </summary>
        [Behaviors.JsonMember("mt")]
        public long MatchTime;

        #region INamed 멤버

        /// <summary>
        /// The keys lv, sc, hc and mt also appear in AdvertisingEvent. Keys only need to be unique
        /// within one type.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tC();
        }
        #endregion
    }

    /// <summary>
    /// 프로그램 내에서 발생한 로직 관련 오작동 및 최적화 중 발생하는 클라이언트의 중간 처리 과정을 로그로 남김.
    /// </summary>
    public sealed class MetricEvent : INamed
    {
        /// <summary>
        /// 메소드의 위치
        /// </summary>
        [Behaviors.JsonMember("met")]
        public string Metric;

        /// <summary>
        /// 오류나 로직별로 5가지 이내로 사용하는 숫자.
        /// </summary>
        [Behaviors.JsonMember("a")]
        public long Amount;

        #region INamed 멤버

        public string GetName()
        {
            return Text2.Messages2.tc();
        }
        #endregion
    }

    /// <summary>
    /// 강제진행 튜토리얼 및 유저선택에 의한 튜토리얼 데이터를 로그
    /// 
    /// [강제 진행 튜토리얼 및 UX선택 예시]:
    /// 강제 진행 튜토리얼 시 포립 하나의 질문과 한개의 답변으로 데이터 기록
    /// 
    /// 예 )
    /// pick문서:&quot;강제1&quot;본항:&quot;게임시작&quot; sel:1 (디폴트 값)
    /// pick문서:&quot;강제2&quot;본항:&quot;유닛설명 1&quot; sel:1
    /// pick문서:&quot;강제3&quot;본항:&quot;유닛설명 2&quot; sel:1
    /// 
    /// (pick문서끼리 연속으로 입력 시 앞의 pick문서가 자동으로 넘어간 것으로 간주한다.)
    /// 
    /// [유저선택 예시]
    /// 
    /// 답변1:&quot;게임시작&quot; sel:1
    /// 답변2:&quot;게임방법1&quot; sel:1
    /// 답변3:&quot;아이템 사용&quot; sel:1
    /// 답변4:&quot;테스트&quot; sel:1
    /// 질문4:"선작..." pick:<게임 시작 관련의 본문 인덱스>
    /// 의 순서가 되도록...
    /// 
    /// msg 는 선택지, 선택지에 대한 답변, 답변을 입력한다.
    /// </summary>
    public sealed class PollEvent : INamed
    {
        /// <summary>
        /// 무슨 항목에서 무엇을 선택했는가에 대한 항목
        /// </summary>
        [Behaviors.JsonMember("poll")]
        public string PollId;

        /// <summary>
        /// 유저가 선택한 인덱스
        /// </summary>
        [Behaviors.JsonMember("sel")]
        public int Selection;

        /// <summary>
        /// 선택한 본문
        /// </summary>
        [Behaviors.JsonMember("msg")]
        public string Message;

        #region INamed 멤버

        /// <summary>
        /// Selection is sent as given; no range check is made here.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tD();
        }
        #endregion
    }

    /// <summary>
    /// 아템 결제 요청의 미리 준비 하는 과정(팝업 준비단계 포함)을 로그로 기록.
    /// 
    /// 아이템 리스트 페이지가 열리거나 리스트 중 하나를 클릭하여 팝업이 등장한 시점
    /// 
    /// [사용 자례 ]
    /// 유저가 상점에서 원하는 아이템을 구입하기 위해 팝업 페이지가 열리고 버튼을 누를 때 까지 기록.
    /// </summary>
    public sealed class PackageUpdateEvent : INamed
    {
        /// <summary>
        /// 캐시 결제 패키지
        /// </summary>
        [Behaviors.JsonMember("pkg")]
        public string Package;

        /// <summary>
        /// 해당 아이템이 과금 목적일 경우 결제 화폐 단위 표기
        /// </summary>
        [Behaviors.JsonMember("cur")]
        public string Current;

        /// <summary>
        /// 해당 아이템이 과금 목적일 경우 실제 과금 금액 표기
        /// </summary>
        [Behaviors.JsonMember("rev")]
        public float Revision;

        /// <summary>
        /// 시도 시점에 유저의 게임 레벨
        /// </summary>
        [Behaviors.JsonMember("lv")]
        public long Level;

        /// <summary>
        /// 시도하는 아이템의 원본시트 ID
        /// </summary>
        [Behaviors.JsonMember("oid")]
        public string ObjectId;

        /// <summary>
        /// 해당 아이템이 과금 목적일 경우 리워드로 지급 될 화폐 단위
        /// </summary>
        [Behaviors.JsonMember("rcur")]
        public string RemoteCurrent;

        /// <summary>
        /// 해당 아이템이 과금 목적일 경우 리워드 금액.
        /// 결제 성공시엔 이 값을 지급해야 함.
        /// </summary>
        [Behaviors.JsonMember("rrev")]
        public float RemoteRevision;

        #region INamed 멤버

        /// <summary>
        /// Revision and RemoteRevision are floats. Whole amounts above 16777216 are not all exact;
        /// for example, 16777217 is sent as 16777216.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.td();
        }
        #endregion
    }

    /// <summary>
    /// 게임에서 발생하는 중요한 가치 획득과 소비에 대한 내역을 기록한다.
    /// </summary>
    public sealed class ResourceEvent : INamed
    {
        /// <summary>
        /// Fixed at construction and used by GetName, so one instance always goes to the same queue
        /// and path.
        /// </summary>
        private readonly string category;

        /// <summary>
        /// =========================================================================
        /// 유저 게임머니 잔고 변화 내역
        /// 유저 유료 과금머니 잔고 변화 내역
        /// 
        /// 강화된 아이템 정보
        /// =========================================================================
        /// </summary>
        [Behaviors.JsonMember("frg")]
        public FragmentKind Fragment;

        /// <summary>
        /// Filled by the caller; nothing in this type computes or checks it.
        /// </summary>
        [Behaviors.JsonMember("md5")]
        public string Md5Hash;

        /// <summary>
        /// 유저 게임머니 잔고 변화 내역
        /// 유저 유료 과금머니 잔고 변화 내역
        /// 전후로 변화가 발생하지 않은 경우 : 0
        /// 변화가 발생한 경우             : 키작은놈  - 큰놈,   추출되는놈 + 들어가는놈
        /// 
        /// 아이템 고유 ID
        /// </summary>
        [Behaviors.JsonMember("val")]
        public long Value;

        /// <summary>
        /// 정의되지 않은 디바이스 정보를 포함.
        /// </summary>
        [Behaviors.JsonMember("nfo")]
        public string Info;

        /// <summary>
        /// .ctor
        /// </summary>
        public ResourceEvent(string o)
        {
            // A null category is rejected here. Otherwise ToLowerInvariant in GetName would throw
            // later, when the package is enqueued.
            if (o == null)
                throw new ArgumentNullException(Text2.Messages2.tE());
            // Stored as given; case is folded only in GetName.
            this.category = o;
        }

        #region INamed 멤버

        public string GetName()
        {
            // Lower-cased with the invariant culture, so the result does not depend on the device
            // locale. For example, "Gold" and "GOLD" both become te() + "gold" and share one queue
            // and path.
            return Text2.Messages2.te() + this.category.ToLowerInvariant();
        }
        #endregion
        /// <summary>
        /// 로그기록 조각의 구분
        /// </summary>
        public enum FragmentKind
        {
            #region Enumeration values

            /// <summary>
            /// 잔고 변화
            /// </summary>
            None = 0, 

            /// <summary>
            /// 강화 내역
            /// </summary>
            Primary = 1, 

            /// <summary>
            /// 아이템 소진 (먹거나 사라짐)
            /// </summary>
            Secondary = 2, 

            #endregion
        }
    }

    /// <summary>
    /// 플레이 환경의 기기 조사 후 사전 정보를 표시기능.
    /// </summary>
    public sealed class SessionEndEvent : INamed
    {
        #region INamed 멤버

        /// <summary>
        /// No fields; only the name is sent.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tF();
        }
        #endregion
    }

    /// <summary>
    /// 플레이어의 랭킹리스트를 부분 요청.
    /// </summary>
    public sealed class PagingEvent : INamed
    {
        /// <summary>
        /// 부분기록의 시작점
        /// </summary>
        [Behaviors.JsonMember("off")]
        public int Offset;

        /// <summary>
        /// 기록수 제한
        /// </summary>
        [Behaviors.JsonMember("lim")]
        public int Limit;

        #region INamed 멤버

        /// <summary>
        /// Offset and Limit are sent as given; no bounds checks are made here.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tf();
        }
        #endregion
    }

    /// <summary>
    /// 강화 전 아이템 정보
    /// </summary>
    public sealed class PackageEvent : INamed
    {
        /// <summary>
        /// 클라이언트가 구매한 패키지 아이디
        /// </summary>
        [Behaviors.JsonMember("pkg")]
        public string Package;

        #region INamed 멤버

        public string GetName()
        {
            return Text2.Messages2.tG();
        }
        #endregion
    }

    /// <summary>
    /// 플레이어객체를 본인의 인덱스로 변경하고 서버가 인증을 통해 상대의 게임데이터가 다시쓰기등이 안되게 처리
    /// </summary>
    public sealed class SignatureEvent : INamed
    {
        /// <summary>
        /// 바이너리패킹
        /// 
        /// 페킷의 암호화
        /// </summary>
        [Behaviors.JsonMember("pd")]
        public string PayloadData;
        /// <summary>
        /// Signature and PayloadData are strings filled by the caller. Nothing in this type
        /// produces or verifies them.
        /// </summary>
        [Behaviors.JsonMember("sig")]
        public string Signature;

        #region INamed 멤버

        public string GetName()
        {
            return Text2.Messages2.tg();
        }
        #endregion
    }

    /// <summary>
    /// 해당 서버에 접근하는 유저의 현재 정보를 업데이트 하도록 요청하는 패킷. String 값은 256자 제한
    /// </summary>
    public sealed class AdvertisingEvent : INamed
    {
        /// <summary>
        /// 유저 레벨
        /// </summary>
        [Behaviors.JsonMember("lv")]
        public long Level;

        /// <summary>
        /// 게임 내에서 게임 재화로 획득 가능한 게임 화페의 현재 값
        /// </summary>
        [Behaviors.JsonMember("sc")]
        public long Score;

        /// <summary>
        /// 게임 내에서 과금화페 로 획득 가능한 게임 화페의 현재 값
        /// </summary>
        [Behaviors.JsonMember("hc")]
        public long HitCount;

        /// <summary>
        /// 전투력
        /// 
        /// 게임 내에서 일반화페보다 귀한 재화로 사용 가능한 게임 게임화페의 현재 값
        /// </summary>
        [Behaviors.JsonMember("mt")]
        public long MatchTime;

        /// <summary>
        /// 클라이언트 시간
        /// </summary>
        [Behaviors.JsonMember("clt")]
        public long ClientTime;

        /// <summary>
        /// 서비스 언어 코드
        /// </summary>
        [Behaviors.JsonMember("lng")]
        public string Language;

        /// <summary>
        /// 광고활용 이벤트 시 사용하는 ADID
        /// </summary>
        [Behaviors.JsonMember("adid")]
        public string AdId;

        #region INamed 멤버

        /// <summary>
        /// ClientTime is supplied by the caller. BuildPackage separately stamps the request time
        /// into the payload.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.tH();
        }
        #endregion
    }

    /// <summary>
    /// 광고 활용 이벤트 시 클라이언트 큐레이션을 통한 인스톨 처리.
    /// </summary>
    public sealed class ErrorCodeEvent : INamed
    {
        /// <summary>
        /// 코드
        /// </summary>
        [Behaviors.JsonMember("code")]
        public string Code;

        #region INamed 멤버

        /// <summary>
        /// Code is a string, so a numeric code is sent as text.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.th();
        }
        #endregion
    }

    /// <summary>
    /// 친목도모용 채팅하기 패킷.
    /// </summary>
    public sealed class FormatEvent : INamed
    {
        [Behaviors.JsonMember("f")]
        public string Format;

        #region INamed 멤버

        public string GetName()
        {
            return Text2.Messages2.tI();
        }
        #endregion
    }
    /// <summary>
    /// 유저가 직접입력한 String 값을 보내어 서버로그에 남기도록 처리.
    /// </summary>
    public sealed class MessageEvent : INamed
    {
        /// <summary>
        /// 타입 구분자
        /// (:!)=나
        /// (!:)=상대
        /// </summary>
        [Behaviors.JsonMember("t")]
        public string Timestamp = Text2.Messages2.tJ();

        /// <summary>
        /// 인입된 String 값
        /// </summary>
        [Behaviors.JsonMember("msg")]
        public string Message;

        #region INamed 멤버

        /// <summary>
        /// Timestamp and Language get their defaults from Text2.Messages2 when the object is built.
        /// Callers may overwrite them before queueing.
        /// </summary>
        public string GetName()
        {
            return Text2.Messages2.ti();
        }
        #endregion

        /// <summary>
        /// 서비스 언어 코드
        /// </summary>
        [Behaviors.JsonMember("lng")]
        public string Language = Text2.Messages2.tj();
    }
}
