// Stands in for the game's PHP + Socket.IO server: /cofn/*.php (and /game/cofn/*.php) endpoints and Socket.IO on one port, all state in memory.
const http = require('http');
const fs = require('fs');
const path = require('path');
const { Server } = require('socket.io');

const PORT = Number(process.env.PORT ?? 8080);
const DEFAULT_SETTINGS = '{"roomsize":0,"StartingGold":5,"StartingIncome":3,"RandomEvents":0,"RandomIsland":null,"TurnTimerDuration":90,"IslandToggles":[true,true,false],"FactionPowers":[false,false,false,false,false,false,false],"BuildingPowers":[false,false,false,false,false,false]}';

const users = new Set();
const rooms = new Map();      // gamename -> { gamename, password, gamesettings, players[], roomsize, gamestart, data, expire, left }
const locations = new Map();  // lower-cased username -> { where, socket id }
const logs = new Map();       // gameName -> [logString]

const now = () => Math.floor(Date.now() / 1000);
const NOT_FOUND = 'Error: Room not found';

function newRoom(gamename, password, gamesettings, data) {
    const r = { gamename, password, gamesettings, players: [], roomsize: 6, gamestart: 0, data, expire: 0, left: 0 };
    rooms.set(gamename, r);
    return r;
}

function roomJson(r) {
    return JSON.stringify({ gamename: r.gamename, password: r.password, playerlist: JSON.stringify(r.players),
        roomsize: r.roomsize, gamestart: r.gamestart, gamesettings: r.gamesettings });
}

const listJson = () => '[' + [...rooms.values()].map(roomJson).join(',') + ']';

function duration(r) {
    try { return parseInt(JSON.parse(r.gamesettings).TurnTimerDuration) || 90; } catch { return 90; }
}

function timer(r, action) {
    const t = now();
    if (action === 'start') { r.expire = t + duration(r); r.left = -1; }
    else if (action === 'pause') { if (r.left === -1) r.left = Math.max(0, r.expire - t); }
    else if (action === 'resume') { if (r.left !== -1) { r.expire = t + r.left; r.left = -1; } }
    else if (action === 'stop') r.left = 0;
    else return 'Error: unknown timer action ' + action;
    return 'Success: timer ' + action;
}

function startGame(r, data) {
    r.data = data;
    r.gamestart = 1;
    r.left = duration(r); // held at the turn's full length until the admin's client starts it
    return 'Success: game started';
}

function join(r, username) {
    if (r.players.includes(username)) return 'Already in room';
    if (r.players.length >= r.roomsize) return 'Error: room is full';
    r.players.push(username);
    return 'Success: joined room';
}

function remove(r, username) {
    r.players = r.players.filter(p => p !== username);
    return 'Success: removed ' + username;
}

function lobbyForm(f, r) {
    const u = f.get('username');
    switch (f.get('action')) {
        case '1': return JSON.stringify([...users]);
        case '2': return startGame(r ?? newRoom(f.get('gamename'), '', DEFAULT_SETTINGS, null), f.get('datatocreate'));
        case '3': return r ? join(r, u) : NOT_FOUND;
        case '4':
            if (users.has(u)) return 'Error: username has been registered already';
            users.add(u);
            return 'Success: registered';
        case '5': return listJson();
        case '6':
            if (!r) return NOT_FOUND;
            if (r.password !== f.get('password')) return 'Error: Wrong password';
            if (r.gamestart === 1 && !r.players.includes(u)) return 'Error: game has started';
            return join(r, u);
        case '7': return r ? remove(r, u) : NOT_FOUND;
        case '8': if (!r) return NOT_FOUND; r.players = []; return 'Success: room emptied';
    }
    return 'Error: unknown action';
}

function adminForm(f, r) {
    const a = f.get('action');
    if (a === '9') {
        if (!process.env.ADMIN_PASSWORD) return 'Error: admin login disabled';
        return f.get('password') === process.env.ADMIN_PASSWORD ? 'Success: admin' : 'Error: wrong admin password';
    }
    if (a === '1') {
        if (r) return 'Error: room already exists';
        const nr = newRoom(f.get('gamename'), f.get('password'), f.get('gamesettings'), f.get('datatocreate'));
        nr.players = JSON.parse(f.get('playerlist') || '[]');
        nr.left = duration(nr);
        return 'Success: room created';
    }
    if (a === '2') return listJson();
    if (!r) return NOT_FOUND;
    switch (a) {
        case '3': return roomJson(r);
        case '4': return remove(r, f.get('playertokick'));
        case '5':
            r.gamesettings = f.get('gamesettings');
            r.roomsize = parseInt(f.get('roomsize')) || 6;
            return 'Success: settings saved';
        case '6': return startGame(r, f.get('datatocreate'));
        case '7': r.data = f.get('gameplaydata'); return 'Success: game data stored';
        case '8': rooms.delete(r.gamename); return 'Success: room closed';
    }
    return 'Error: unknown action';
}

function getData(r) {
    if (!r || r.data == null) return 'Error: game not found';
    const i = r.data.lastIndexOf('}');
    const head = r.data.slice(0, i);
    return head + (/\{\s*$/.test(head) ? '' : ',') + `"timerexpire":"${r.expire}","timerleft":"${r.left}"` + r.data.slice(i);
}

const endpoints = {
    LobbyForm: lobbyForm,
    AdminForm: adminForm,
    GetRoomData: (f, r) => r ? roomJson(r) : 'Room not found',
    GetData: (f, r) => getData(r),
    SendData: (f, r) => { if (!r) return 'Error: game not found'; r.data = f.get('gameplaydata'); return 'Success: data saved'; },
    Timer: (f, r) => r ? timer(r, f.get('action')) : 'Error: game not found',
    PlayerLocation: f => f.get('action') === '4'
        ? (locations.get((f.get('username') ?? '').toLowerCase())?.where ?? 'offline') : 'Error: unknown action',
};

const server = http.createServer((req, res) => {
    const chunks = [];
    req.on('data', c => chunks.push(c));
    req.on('end', () => {
        let reply;
        try {
            const m = /^\/(?:game\/)?cofn\/(\w+)\.php$/.exec(new URL(req.url, 'http://x').pathname);
            const handler = m && endpoints[m[1]];
            const f = new URLSearchParams(Buffer.concat(chunks).toString('utf8'));
            reply = handler ? handler(f, rooms.get(f.get('gamename'))) : 'Error: unknown endpoint ' + req.url;
        } catch (e) {
            reply = 'Error: ' + e.message;
        }
        res.writeHead(200, { 'Content-Type': 'text/plain; charset=utf-8' });
        res.end(reply);
    });
});

const io = new Server(server);
const payload = a => {
    if (typeof a !== 'string') return a ?? {};
    try { return JSON.parse(a) ?? {}; } catch { return {}; }
};
const setLocation = (socket, username, where) => locations.set(String(username).toLowerCase(), { where, id: socket.id });

io.on('connection', socket => {
    const handlers = {
        SetupChat: p => {
            if (socket.data.gameName !== undefined) socket.leave('chat:' + socket.data.gameName);
            socket.data.username = p.username;
            socket.data.gameName = p.gameName ?? '';
            socket.join('chat:' + socket.data.gameName);
        },
        SendChat: p => {
            const gameName = p.gameName ?? socket.data.gameName ?? '';
            const line = { chat: p.chat, to: p.to, gameName };
            if (!p.to || p.to === 'All') return io.to('chat:' + gameName).emit('UpdateChat', line);
            // a private line reaches only its sender and the player it is for
            for (const s of io.sockets.sockets.values())
                if (s.rooms.has('chat:' + gameName) && (s === socket || s.data.username === p.to)) s.emit('UpdateChat', line);
        },
        setLocation: p => setLocation(socket, p.username, p.gamename),
        setLocationLobby: p => setLocation(socket, p.username, 'lobby'),
        LogToFile: p => {
            const g = p.gameName ?? '';
            if (!logs.has(g)) logs.set(g, []);
            logs.get(g).push(p.logString);
            if (process.env.LOG_DIR)
                fs.appendFileSync(path.join(process.env.LOG_DIR, (g.replace(/[^\w.-]/g, '_') || 'lobby') + '.log'), p.logString + '\n');
        },
    };
    socket.onAny((event, arg) => {
        if (!handlers[event]) return console.log('unknown event', event, JSON.stringify(arg));
        try { handlers[event](payload(arg)); } catch (e) { console.log(event, 'failed:', e.message); }
    });
    socket.on('disconnect', () => {
        for (const [name, l] of locations) if (l.id === socket.id) locations.delete(name);
    });
});

server.listen(PORT, '127.0.0.1', () => console.log(`listening on 127.0.0.1:${server.address().port}`));
