import json, os
R = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'Assets', 'Resources', '')
def w(path, d):
    p = R + path + '.json'; os.makedirs(os.path.dirname(p), exist_ok=True)
    open(p, 'w').write(json.dumps(d, indent=1) + '\n')
def go(name, comps=(), children=(), **kw):
    d = {'name': name}; d.update(kw)
    if comps: d['components'] = [c if isinstance(c, dict) else {'type': c} for c in comps]
    if children: d['children'] = list(children)
    return d
def c(t, **f): return {'type': t, 'fields': f} if f else {'type': t}
def anim(*ev): return c('Animator', m_Events=[{'m_On': o, 'm_Delay': t, 'm_Message': m} for o, t, m in ev]) if ev else c('Animator')
curve = {'keys': [{'time': 0, 'value': 0}, {'time': 0.5, 'value': 1}]}
dcurve = {'keys': [{'time': 0, 'value': 1}, {'time': 1, 'value': 0}]}
FX = '@Minigame/FX/Fx'

# FX
w('Minigame/FX/Fx', go('Fx', ['ParticleSystem']))
w('Minigame/FX/WaterTrail', go('WaterTrail', [anim()]))
w('Minigame/FX/TrailSpecial', go('TrailSpecial', children=[go('Particles', ['ParticleSystem'])]))
w('Minigame/EventSystem', go('EventSystem', ['UnityEngine.EventSystems.EventSystem']))
w('Minigame/MinigameConstants', {'type': 'MinigameConstants', 'fields': {}})

# sea animals (on the layer the Fence and the BowlingPlatform look for)
for a in ['Dolphin', 'Mermaid', 'Mermaid2', 'OrcaWhale', 'Shark', 'Unicorn']:
    w('Minigame/SeaAnimals/' + a, go(a, [
        c('Rigidbody', useGravity=False, mass=1), c('SphereCollider', radius=1), anim(),
        c('Nurture.FashionCharacter', m_Renderer='Mesh:SkinnedMeshRenderer', m_RootBone='Armature'),
        c('MinigameCharacter', m_Animator='.:Animator', m_WaterTrailPrefab='@Minigame/FX/WaterTrail', m_WaterTrailParent='WaterTrail',
          m_TrailSpecialAnimationPrefab='@Minigame/FX/TrailSpecial', m_TrailSpecialAnimationParent='WaterTrail', m_SpecialAnimationTransformPosition='WaterTrail')],
        [go('Mesh', ['SkinnedMeshRenderer']), go('Armature'), go('WaterTrail')], layer='SeaAnimal'))

# trainers
for t in ['TrainerBoy', 'TrainerGirl']:
    w('Minigame/Trainer/' + t, go(t, [anim(), c('MinigameTrainer', m_Animator='.:Animator', mFishHolder='Hand')], [go('Hand')]))

# props
trig = lambda r=1.5: go('Trigger', [c('SphereCollider', isTrigger=True, radius=r), 'PropsGenericTrigger'])
w('Minigame/PropPrefabs/Coin', go('Coin', [c('Rigidbody', useGravity=False), c('Coin', m_Trigger='Trigger:PropsGenericTrigger')], [trig()]))
w('Minigame/PropPrefabs/FloatingBalloon', go('FloatingBalloon', [c('Rigidbody', useGravity=False), c('SphereCollider', isTrigger=True, radius=1.5),
    c('FloatingBalloon', visualList=['Red', 'Blue'])], [go('Red', ['MeshRenderer']), go('Blue', ['MeshRenderer'])]))
w('Minigame/PropPrefabs/Fish', go('Fish', [c('Rigidbody', useGravity=False), c('SphereCollider', isTrigger=True, radius=0.5), anim(),
    c('FishProp', m_SpawningCurve={'keys': [{'time': 0, 'value': 0}, {'time': 0.5, 'value': 1}, {'time': 1.5, 'value': -2}]}, m_TrajectoryRotationRef='Trajectory', m_Trigger='Trigger:PropsGenericTrigger', m_FishObject='Mesh')],
    [go('Trajectory'), trig(), go('Mesh', ['MeshRenderer'])]))

# more props: each prefab with its PropData (doesDisappear False: the prop never completes itself, the end of its wave removes it)
def propdata(name, disappear=True):
    w('Minigame/Props/' + name, {'type': 'PropData', 'fields': {'doesDisappear': disappear, 'linkedObject': {'m_Path': 'Minigame/PropPrefabs/' + name}}})
w('Minigame/PropPrefabs/AnimalToken', go('AnimalToken', [c('Rigidbody', useGravity=False), c('AnimalToken', m_Trigger='Trigger:PropsGenericTrigger',
    m_AnimalTypeNeeded='Dolphin', mMeshRenderer='Mesh:MeshRenderer', mTextureOn='token_on', mTextureOff='token_off', m_Bling='Bling')],
    [trig(), go('Mesh', [c('MeshRenderer', m_Materials=['token'])]), go('Bling')]))
w('Minigame/PropPrefabs/BalloonString', go('BalloonString', [c('Rigidbody', useGravity=False), c('SphereCollider', radius=1), 'BalloonStringProp']))
pin = lambda i, x: go('Pin%d' % i, [c('Rigidbody'), c('BoxCollider', size=[0.6, 1.4, 0.6]), 'BowlingPin'], position=[x, 1, 0])
w('Minigame/PropPrefabs/BowlingPlatform', go('BowlingPlatform', [c('Rigidbody', useGravity=False), c('BoxCollider', size=[4, 0.5, 2]),
    c('BowlingPlatform', m_Pin1='Pin1:BowlingPin', m_Pin2='Pin2:BowlingPin', m_Pin3='Pin3:BowlingPin')], [pin(1, -1.2), pin(2, 0), pin(3, 1.2)]))
w('Minigame/PropPrefabs/Chest', go('Chest', [c('Rigidbody', useGravity=False), c('SphereCollider', isTrigger=True, radius=1.5), anim(), c('Chest', m_Animator='.:Animator')]))
w('Minigame/PropPrefabs/Fence', go('Fence', [c('Rigidbody'), c('BoxCollider', isTrigger=True, size=[1, 4, 2]), c('Fence', m_FenceVisual1='Visual1', m_FenceVisual2='Visual2')],
    [go('Visual1', ['MeshRenderer']), go('Visual2', ['MeshRenderer'])]))
w('Minigame/PropPrefabs/WaterJet', go('WaterJet', [c('BoxCollider', isTrigger=True, size=[2, 4, 2]), c('ParticleSystem', m_Loop=True),
    c('WaterJet', m_ParticleSystem='.:ParticleSystem', jetStrength=1000, maximumHeight=4)]))
for n in ['AnimalToken', 'BalloonString', 'BowlingPlatform', 'Chest', 'Fence']: propdata(n)
propdata('WaterJet', False)

# gesture
coins = [go('Coin%d' % i, [c('SphereCollider', isTrigger=True, radius=1), c('CoinGesture', m_ScoreValue=5)], position=[x, y, 0], layer=8)
         for i, (x, y) in enumerate([(-4, 0), (0, 2), (4, 0)])]
w('Minigame/Gestures/Line', go('Line', [c('LineRenderer', m_Positions=[[0, 0, 0]] * 3), c('MinigameGestures', m_GestureType='Line', m_Coins=['Coin%d:CoinGesture' % i for i in range(3)],
    m_LineRenderer='.:LineRenderer')], coins))

# levels
def prop(name, x, y): return {'prefabObject': '@Minigame/Props/' + name, 'spawnPosition': [x, y, 0]}
def wave(props, fish=False, delay=1): return {'startDelay': delay, 'timeStepMinimum': 0, 'timeStepMaximum': 20, 'spawnFish': fish, 'props': props}
gesture = {'startDelay': 1, 'isGesture': True, 'gestures': [{'data': {'m_GesturePrefab': '@Minigame/Gestures/Line'}}]}
levels = [
    [wave([prop('Coin', -4, -4), prop('Coin', 4, -4)], True), wave([prop('Balloon', 0, 6)]), wave([prop('Coin', 6, -4)])],
    [wave([prop('Coin', -6, -6), prop('Balloon', 6, 6)], True), gesture],
    [wave([prop('Coin', -4, -4), prop('AnimalToken', 4, -4)]), wave([prop('BalloonString', -4, 5), prop('BalloonString', 4, 5)]),
     wave([prop('AnimalToken', -4, -2), prop('Balloon', 4, 6)])],
    [wave([prop('BowlingPlatform', 4, 2)]), wave([prop('Chest', -4, -4), prop('Coin', 4, -4)]), wave([prop('BalloonString', -4, 5), prop('Chest', 4, -2)])],
    # a water jet stands 20 above its spawnPosition (the PropsManager drops it from 10 above, WaterJet.Update raises it 10): these stand at y 0
    [wave([prop('Fence', 0, 4)]), wave([prop('WaterJet', -4, -20), prop('Coin', -4, 6)]), wave([prop('Fence', 4, 4), prop('WaterJet', -4, -20), prop('Coin', -4, 6)])],
]
for i, seqs in enumerate(levels):
    n = 'Tropical_%02d' % (i + 1)
    w('Minigame/LevelPrefabs/' + n, go(n, [c('TimelineContainer', m_Timeline={'m_Sequences': seqs, 'm_InitialNumberOfSpectators': 10})]))
    w('Minigame/Levels/' + n, {'type': 'LevelData', 'fields': {'levelPrefab': '@Minigame/LevelPrefabs/' + n}})

# scene
seats = [go('L%d' % i, [c('SingleSpectator', orderNb=i)], position=[-30 - i % 10, i // 10, 10]) for i in range(50)] + \
        [go('R%d' % i, [c('SingleSpectator', orderNb=i)], position=[30 + i % 10, i // 10, 10]) for i in range(50)]
w('Minigame/Spectator', go('Spectator', ['MeshRenderer']))
fx = {k: FX for k in ['fx_Goal_Left', 'fx_Goal_Right', 'fx_In_Splash_Small', 'fx_In_Splash_Big', 'fx_Out_Splash_Small', 'fx_Out_Splash_Big',
    'fx_Prop_Complete', 'fx_Confetti_Cone', 'fx_Coin_Collected', 'fx_Coin_Collected_LastBig', 'fx_Crowd_Splash_L', 'fx_Crowd_Splash_R',
    'fx_Spectator_Pop', 'fx_Spectator_DePop', 'fx_TrainerKiss', 'fx_Pinata_Hit1', 'fx_Pinata_Hit2', 'fx_Chest', 'fx_BaloonHit', 'fx_DoubleJump']}
node = lambda i, x, y: go('Node%d' % i, [c('AcrobaticsNode', m_Speed=0.1, m_Drag=5)], position=[x, y, 0])
scene = go('TropicalTheatre', children=[
    go('MinigameCamera', [c('Camera', fieldOfView=60), c('Animator', m_Events=[{'m_On': 'IntroStart', 'm_Delay': 3, 'm_Message': 'EndOfIntro'},
        {'m_On': 'LevelEndingStart', 'm_Delay': 1, 'm_Property': 'm_WaitForFadeOut', 'm_Argument': 'false'}]),
        c('MinigameCamera', m_TrailCam='MinigameCamera/TrailCam', m_CenterPosition=[0, -4, 0]),
        c('PropsManager', m_CharacterReturnPosition=[0, 0, 0], m_SplashPosition=[0, 2, 0], m_ReturnPositionGesture=[0, -4, 0], m_GesturePosition=[0, -4, 0],
          m_EndPosition=[0, 0, 0], m_SpectatorHandler='SpectatorHandler:SpectatorHandler', m_SpawningCurve=curve, m_DespawnCurve=dcurve,
          m_FishStartPosition='Trainer', m_AcrobaticsHandler='Acrobatics:AcrobaticsHandler', m_ConfettiPositions=['ConfettiL', 'ConfettiR'],
          m_SeatDefaultColor=[1, 1, 1, 1], m_SeatVisual='Seat', m_Controller='MovementController:MovementController', m_GestureMask={'value': 1 << 8}, m_EventSystem='@Minigame/EventSystem')],
       [go('TrailCam')], tag='MainCamera', position=[0, 0, -30]),
    go('MinigameFXManager', [c('MinigameFXManager', **fx)]),
    go('ScoreManager', ['ScoreManager']),
    go('MovementController', [c('MovementController', m_MinigameCamera='MinigameCamera:MinigameCamera', m_FingerInput='Input:FingerInput',
        m_LockZone='Input', m_PositionSpawn='Spawn')]),
    # the touch surface: a trigger, no wall that the animal and the props (bowling pins) would bump into
    go('Input', [c('BoxCollider', isTrigger=True, size=[200, 200, 1]), 'FingerInput'], rect={'sizeDelta': [1080, 1920]}),
    go('Spawn', position=[0, -2, 0]),
    go('MinigameTrail', ['ParticleSystem'], tag='MinigameTrail', rect={}),
    go('WaterZone', [c('BoxCollider', isTrigger=True, center=[-2, -7, 0], size=[40, 19, 40]), 'WaterZone']),
    go('SpectatorHandler', [c('SpectatorHandler', spectatorPrefab='@Minigame/Spectator', floatingText='SpectatorHandler/FloatingText:TMPro.TextMeshPro',
        m_TrainerPosition='Trainer', m_PermanentSpectators='SpectatorHandler/Permanent', m_SpawnCurve=curve, m_DeSpawnCurve=dcurve)],
       [go('FloatingText', [c('TMPro.TextMeshPro', m_text='')]), go('Permanent')] + seats),
    go('Trainer', position=[0, 6, 15]),
    go('ConfettiL', position=[-10, 8, 0]), go('ConfettiR', position=[10, 8, 0]),
    go('Seat', [c('MeshRenderer', m_Materials=['a', 'b', 'c', 'd'])]),
    go('Acrobatics', ['AcrobaticsHandler'], [go('Line', [c('AcrobaticsContainer', m_GestureType='Line', m_ScoreValue=20, m_Text='id_Minigame_Gesture',
        m_Nodes=['Acrobatics/Line/Node0:AcrobaticsNode', 'Acrobatics/Line/Node1:AcrobaticsNode'])], [node(0, -4, -4), node(1, 4, -4)])]),
])
w('Scenes/TropicalTheatre', scene)

# windows
def txt(n): return go(n, [c('TMPro.TextMeshProUGUI', m_text='')], rect={})
def btn(n, m, kids=(), **f): return go(n, ['UnityEngine.UI.Image', c('EventButton', m_EventsOnClick=[{'m_GameObject': '', 'm_MethodName': m}], **f)], kids, rect={})
popanim = anim(('In', 0.2, 'OnFadeInComplete'), ('Out', 0.2, 'OnFadeOutComplete'))
def win(n, group, fields, kids, popup=True):
    f = {'m_Layer': {'m_Group': group}}
    if popup: f.update(m_AnimIn='In', m_AnimOut='Out')
    f.update(fields)
    comps = ['CanvasGroup'] + ([dict(popanim, fields=dict(popanim['fields'], updateMode='UnscaledTime')) if n == 'PausePopup' else popanim] if popup else []) + [c(n, **f)]
    w('Windows/' + n, go(n, comps, kids, rect={}))
win('ShowHudWindow', 'Menu', {'m_BtnPause': 'BtnPause', 'm_IconsParent': 'Icons'},
    [btn('BtnPause', 'OnClick_Pause'), go('Icons', rect={})], popup=False)
win('StartShowPopup', 'Popup', {'m_LabelTitle': 'Title:TMPro.TextMeshProUGUI'}, [txt('Title')])
win('StarResultWindow', 'Popup', {'m_LabelTitle': 'Title:TMPro.TextMeshProUGUI', 'm_Stars': ['Stars/Star0', 'Stars/Star1', 'Stars/Star2']},
    [txt('Title'), go('Stars', children=[go('Star%d' % i, ['UnityEngine.UI.Image'], rect={}) for i in range(3)], rect={}), btn('BtnContinue', 'OnClick_Continue')])
win('ResultPopup', 'Popup', {'m_BtnNurture': 'BtnNurture'}, [btn('BtnContinue', 'OnClick_Continue'), btn('BtnNurture', 'OnClick_Nurture', m_TutorialAction='ClickNurture')])
win('PausePopup', 'Popup', {'m_LabelTitle': 'Title:TMPro.TextMeshProUGUI', 'm_ExitBtn': 'BtnExit', 'm_QuitBtn': 'BtnQuit', 'm_QuitCustomBtn': 'BtnQuitCustom'},
    [txt('Title'), btn('BtnResume', 'OnClick_Resume'), btn('BtnQuit', 'OnClick_Quit'), btn('BtnQuitCustom', 'OnClick_Quit'), btn('BtnExit', 'OnClick_Quit'), btn('BtnRestart', 'OnClick_Restart')])
